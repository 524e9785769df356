/*
 * Immutable once built: the constructor sets href, link, page Guid and CssLinkType, and get-only
 * properties expose them.
 */
using System;

namespace Tool.Models
{
    /// <summary>
    /// 样式表链接替换
    /// </summary>
    internal class CssReplacement
    {
        internal CssReplacement(string href, string link, Guid pageGuid, CssLinkType type)
        {
            Href = href;
            Link = link;
            PageGuid = pageGuid;
            Type = type;
        }

        public string Href { get; }
        public string Link { get; }
        public Guid PageGuid { get; }
        public CssLinkType Type { get; }
    }
}
