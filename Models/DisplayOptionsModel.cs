/*
 * Switches, all on by default, that let CssLinkParser.Walk skip background images, @import links
 * or fonts.
 */
namespace Tool.Models
{
    /// <summary>
    /// 样式表采集开关
    /// </summary>
    internal class DisplayOptionsModel
    {
        public bool BgImg { get; set; } = true;
        public bool Link { get; set; } = true;
        public bool Font { get; set; } = true;
    }
}
