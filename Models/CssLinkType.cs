namespace Tool.Models
{
    /// <summary>
    /// 样式表链接类型
    /// </summary>
    internal enum CssLinkType
    {
        BgImg,
        Font,
        Css
    }
}
