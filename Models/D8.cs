/*
 * Stylesheet link from a page or an @import; LinkType is 1 for link elements and imports, 2 for
 * links inside comments, 3 for raw-HTML matches.
 */
using System;
using HtmlAgilityPack;
using LiteDB;

namespace Tool.Models
{
    /// <summary>
    /// 样式表链接
    /// </summary>
    internal class D8
    {
        [BsonId]
        public int _id { get; set; }
        public Guid LinkGuid { get; set; }
        public Guid PageGuid { get; set; }
        public string PageUrl { get; set; }
        public string LinkHref { get; set; }
        public string LinkUrl { get; set; }
        [BsonIgnore]
        public HtmlAttribute HtmlAttribute { get; set; }
        [BsonIgnore]
        public HtmlNode HtmlNode { get; set; }
        public int LinkType { get; set; }
        public bool IsPreFile { get; set; }
        /// <summary>
        /// CssLinkParser.ReadLinkedSheets sets this before reading the sheet, so each link is
        /// handled at most once.
        /// </summary>
        public bool IsDownload { get; set; }
    }
}
