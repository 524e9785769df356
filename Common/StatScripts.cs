/*
 * Drops whole script blocks from page HTML when the block mentions a listed analytics host.
 */
using System.Linq;
using System.Text.RegularExpressions;
using DwrUtility;

namespace Tool.Common
{
    /// <summary>
    /// 访问统计
    /// </summary>
    internal class StatScripts
    {
        /// <summary>
        /// Matched as plain substrings anywhere in the tag or body, ignoring case only as far as
        /// IsContain does.
        /// </summary>
        private static readonly string[] Hosts = { "hm.baidu.com", "cnzz.com", "51.la", "google-analytics.com", "googletagmanager.com", "statcounter.com" };

        /// <summary>
        /// The lazy body match stops at the first closing tag, so each script block is tested on
        /// its own.
        /// </summary>
        private static readonly Regex Script = new Regex(@"<script\b[^>]*>[\s\S]*?</script>", RegexOptions.IgnoreCase);

        /// <summary>
        /// 删除访问统计脚本
        /// </summary>
        internal static string Remove(string html) => Script.Replace(html, m => Hosts.Any(h => m.Value.IsContain(h)) ? "" : m.Value);
    }
}
