namespace Tool.Models
{
    /// <summary>
    /// 对象类型
    /// </summary>
    internal enum Tem
    {
        Page,
        Link,
        Script,
        Picture,
        BgImg,
        Font,
        Flash,
        File
    }
}
