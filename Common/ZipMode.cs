/*
 * Tells whether the run is in Zip mode and rewrites absolute URLs of crawled hosts to
 * root-relative paths.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Tool.Models;

namespace Tool.Common
{
    /// <summary>
    /// 打包模式
    /// </summary>
    internal class ZipMode
    {
        /// <summary>
        /// 打包模式
        /// </summary>
        internal static bool IsOn => RunSettings.Mode == ProcessType.Zip;

        /// <summary>
        /// 采集站点的绝对地址改为根目录地址
        /// </summary>
        internal static string ToRootRelative(string text)
        {
            // With no hosts no pattern is built and the text is returned as it was.
            if (AppState.Hosts.Count == 0) { return text; }
            var hosts = string.Join("|", AppState.Hosts.Select(Regex.Escape));
            return Regex.Replace(text, $@"https?://({hosts})(:\d+)?(/|(?=[""'\s)>]))", "/", RegexOptions.IgnoreCase);
        }
    }
}
