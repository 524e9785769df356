using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Tool.Common
{
    /// <summary>
    /// integrity 属性
    /// </summary>
    internal class IntegrityAttributes
    {
        private static readonly Regex Integrity = new Regex(@"\s+integrity\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)", RegexOptions.IgnoreCase);

        /// <summary>
        /// 属性所在元素有 integrity
        /// </summary>
        internal static bool Has(HtmlAttribute attribute) => attribute?.OwnerNode?.Attributes.Contains("integrity") == true;

        /// <summary>
        /// 删除 integrity 属性
        /// </summary>
        internal static string Remove(string html) => Integrity.Replace(html, "");
    }
}
