/*
 * Script reference found in a page: raw ScriptHref, resolved ScriptUrl, and the owning page's Guid
 * and URL; the HtmlAgilityPack members are not stored in LiteDB.
 */
using System;
using HtmlAgilityPack;
using LiteDB;

namespace Tool.Models
{
    /// <summary>
    /// 脚本链接
    /// </summary>
    internal class D10
    {
        public Guid ScriptGuid { get; set; }
        public Guid PageGuid { get; set; }
        public string PageUrl { get; set; }
        public string ScriptHref { get; set; }
        public string ScriptUrl { get; set; }
        [BsonIgnore]
        public HtmlAttribute HtmlAttribute { get; set; }
        [BsonIgnore]
        public HtmlNode HtmlNode { get; set; }
        /// <summary>
        /// PageParser sets 1 for selector matches, 2 for script tags inside comments and 3 for
        /// raw-HTML matches.
        /// </summary>
        public int ScriptType { get; set; }
        public bool IsReplace { get; set; }
        public bool IsDownload { get; set; }
    }
}
