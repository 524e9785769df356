namespace Tool.Models
{
    /// <summary>
    /// 背景图片
    /// </summary>
    internal class D13 : ResultItem
    {

    }
}
