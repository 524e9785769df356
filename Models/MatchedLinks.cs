/*
 * Groups links by kind, each list initialised empty: pages, stylesheets, scripts, pictures and
 * files, using the same records as ParseResult.
 */
using System.Collections.Generic;

namespace Tool.Models
{
    /// <summary>
    /// 正则匹配的链接
    /// </summary>
    internal class MatchedLinks
    {
        public List<D7> Page { get; set; } = new List<D7>();
        public List<D8> Link { get; set; } = new List<D8>();
        public List<D10> Script { get; set; } = new List<D10>();
        public List<D16> Picture { get; set; } = new List<D16>();
        public List<D20A> File { get; set; } = new List<D20A>();
    }
}
