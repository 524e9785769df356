/*
 * Kind of object; CssLinkParser tags each download batch with BgImg, Font or Link.
 */
namespace Tool.Models
{
    /// <summary>
    /// 对象类型
    /// </summary>
    internal enum ObjectType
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
