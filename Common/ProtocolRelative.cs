/*
 * Turns protocol-relative src and href values into absolute http URLs.
 */
using System.Text.RegularExpressions;

namespace Tool.Common
{
    /// <summary>
    /// 协议相对地址
    /// </summary>
    internal class ProtocolRelative
    {
        private static readonly Regex Relative = new Regex(@"(\b(?:src|href)\s*=\s*[""']?)//", RegexOptions.IgnoreCase);

        /// <summary>
        /// //host 改为 http://host
        /// </summary>
        internal static string AddScheme(string html) => Relative.Replace(html, "$1http://");
    }
}
