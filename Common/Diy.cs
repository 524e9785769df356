using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Tool.Common
{
    /// <summary>
    /// integrity 属性
    /// </summary>
    internal class Diy
    {
        private static readonly Regex Integrity = new Regex(@"\s+integrity\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)", RegexOptions.IgnoreCase);

        /// <summary>
        /// 属性所在元素有 integrity
        /// </summary>
        internal static bool B(HtmlAttribute attribute) => attribute?.OwnerNode?.Attributes.Contains("integrity") == true;

        /// <summary>
        /// 删除 integrity 属性
        /// </summary>
        internal static string C(string html) => Integrity.Replace(html, "");
    }
}
