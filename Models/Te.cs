namespace Tool.Models
{
    /// <summary>
    /// 样式表链接类型
    /// </summary>
    internal enum Te
    {
        BgImg,
        Font,
        Css
    }
}
