namespace Tool.Models
{
    /// <summary>
    /// 字体
    /// </summary>
    internal class D19 : ResultItem
    {

    }
}
