/*
 * Font reference from an @font-face source: href as written, absolute FontUrl, and the page or
 * sheet containing it.
 */
using System;

namespace Tool.Models
{
    /// <summary>
    /// 字体链接
    /// </summary>
    internal class D18
    {
        public Guid FontGuid { get; set; }
        public Guid PageGuid { get; set; }
        public string PageUrl { get; set; }
        public string FontHref { get; set; }
        public string FontUrl { get; set; }
    }
}
