/*
 * Hyperlink found in a page: PageHyperLink keeps the text as found, PageHyperLinkToUrl the
 * resolved address, and PageType is 1 for selector matches or 2 for raw-HTML matches.
 */
using System;
using HtmlAgilityPack;
using LiteDB;

namespace Tool.Models
{
    /// <summary>
    /// 页面链接
    /// </summary>
    internal class D7
    {
        public Guid PageHyperLinkGuid { get; set; }
        public Guid PageGuid { get; set; }
        public string PageUrl { get; set; }
        public string PageHyperLink { get; set; }
        public string PageHyperLinkToUrl { get; set; }
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// Not stored in LiteDB; PageParser fills it only when the caller passes keepAttribute.
        /// </summary>
        [BsonIgnore]
        public HtmlAttribute HtmlAttribute { get; set; }
        public bool IsReplace { get; set; }
        public int PageType { get; set; }
    }
}
