namespace Tool.Models
{
    /// <summary>
    /// 图片
    /// </summary>
    internal class D17 : ResultItem
    {

    }
}
