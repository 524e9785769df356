/*
 * Extracts resource URLs from raw HTML by regular expression, keeping only matches whose file
 * extension fits the requested kind.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DwrUtility;
using Tool.Common;
using Tool.Models;

namespace Tool.Parse
{
    /// <summary>
    /// 源码正则匹配
    /// </summary>
    internal class RawHtmlMatcher
    {
        internal static readonly string[] PictureExtensions = { "jpg", "jpeg", "png", "gif", "webp", "svg", "bmp", "ico", "avif" };

        internal static List<string> Match(string html, string regex, MatchKind type)
        {
            var reg = new Regex(regex, MatchOptions.IgnoreCaseRegex);
            // Takes the first capture group when the pattern has one, else the whole match; null
            // HTML counts as empty, blank values are dropped, and the extension is tested on the
            // cleaned value while the raw value is returned.
            return reg.Matches(html ?? "").Select(m => m.Groups.Count > 1 ? m.Groups[1].Value : m.Value)
                .Where(p => !p.IsWhiteSpace() && IsKind(p.CleanValue().GetUrlExtension(), type)).Distinct().ToList();
        }

        /// <summary>
        /// Any kind other than Images, Scripts and Indexes accepts every extension.
        /// </summary>
        private static bool IsKind(string extension, MatchKind type)
        {
            switch (type)
            {
                case MatchKind.Images: return PictureExtensions.Contains(extension, MatchOptions.IgnoreCase);
                case MatchKind.Scripts: return extension.IsEqual("js");
                case MatchKind.Indexes: return extension.IsEqual("css");
                default: return true;
            }
        }
    }
}
