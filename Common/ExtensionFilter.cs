/*
 * Drops result items whose URL extension appears in a '|'-separated ignore list set earlier by
 * LoadExtensions; when no list is loaded, results pass through unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Tool.Models;
using DwrUtility;

namespace Tool.Common
{
    /// <summary>
    /// 忽略链接后缀名单
    /// </summary>
    internal class ExtensionFilter
    {
        private static List<string> Extensions { get; set; }

        internal static void LoadExtensions(string text)
        {
            if (text.IsWhiteSpace()) { Extensions = null; return; }
            if (!Gv.A19) { Extensions = null; return; }
            // For "JPG|png|jpg" the list becomes "jpg" and "png": duplicates go first, compared
            // case-insensitively, then each entry is lowercased and trimmed.
            Extensions = text.Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries).Distinct(MatchOptions.IgnoreCase)
                .Where(p => !p.IsWhiteSpace()).Select(p => p.ToLower().Trim()).ToList();
        }

        internal static List<ResultItem> FilterByExtension(List<ResultItem> rs)
        {
            if (Extensions == null || Extensions.Count == 0) { return rs; }
            // GroupJoin pairs each item with its matching extensions, and only items with no match
            // are kept, in their original order.
            return rs.GroupJoin(Extensions, r => r.ObjectUrl.GetUrlExtension()?.ToLower().Trim(), e => e, (result, matches) => new { result, matches })
                .Where(item => item.matches == null || !item.matches.Any())
                .Select(item => item.result).ToList();
        }
    }
}
