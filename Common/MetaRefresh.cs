/*
 * Strips meta refresh tags from raw HTML text with one case-insensitive regex.
 */
using System.Text.RegularExpressions;

namespace Tool.Common
{
    /// <summary>
    /// 页面跳转
    /// </summary>
    internal class MetaRefresh
    {
        /// <summary>
        /// Matches a whole meta tag whose http-equiv is refresh, quoted or not, with other
        /// attributes allowed on either side.
        /// </summary>
        private static readonly Regex Refresh = new Regex(@"<meta\b[^>]*http-equiv\s*=\s*[""']?refresh\b[^>]*>", RegexOptions.IgnoreCase);

        /// <summary>
        /// 删除 meta refresh
        /// </summary>
        internal static string Remove(string html) => Refresh.Replace(html, "");
    }
}
