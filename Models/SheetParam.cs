/*
 * Input to CssLinkParser.GetUrls: the parsed ExCSS sheet, source Guid and URL, and the Uri that
 * relative links resolve against.
 */
using System;
using ExCSS;

namespace Tool.Models
{
    /// <summary>
    /// 样式表参数
    /// </summary>
    internal class SheetParam
    {
        public Stylesheet Doc { get; set; }
        public Guid Guid { get; set; }
        public string Url { get; set; }
        public Uri Uri { get; set; }
    }
}
