/*
 * Removes stylesheet link tags from page text when stylesheets are not being collected.
 */
using System.Text.RegularExpressions;
using Tool.Models;

namespace Tool.Common
{
    /// <summary>
    /// 样式表标签
    /// </summary>
    internal class StyleSheetTags
    {
        /// <summary>
        /// Matches a whole link tag whose rel value, quoted or not, starts with the word
        /// stylesheet; only rel is checked, not href.
        /// </summary>
        private static readonly Regex StyleLink = new Regex(@"<link\b[^>]*\brel\s*=\s*[""']?stylesheet\b[^>]*>", RegexOptions.IgnoreCase);

        /// <summary>
        /// 不采集样式表时删除样式表标签
        /// </summary>
        internal static string Remove(string html, DisplayOptionsModel options) => options.Link ? html : StyleLink.Replace(html, "");
    }
}
