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
    internal class Hlh
    {
        internal static readonly string[] Pictures = { "jpg", "jpeg", "png", "gif", "webp", "svg", "bmp", "ico", "avif" };

        internal static List<string> A(string html, string regex, Ele type)
        {
            var reg = new Regex(regex, MatchOptions.Sic);
            return reg.Matches(html ?? "").Select(m => m.Groups.Count > 1 ? m.Groups[1].Value : m.Value)
                .Where(p => !p.IsWhiteSpace() && IsKind(p.Es().GetUrlExtension(), type)).Distinct().ToList();
        }

        private static bool IsKind(string extension, Ele type)
        {
            switch (type)
            {
                case Ele.Images: return Pictures.Contains(extension, MatchOptions.Sc);
                case Ele.Scripts: return extension.IsEqual("js");
                case Ele.Indexes: return extension.IsEqual("css");
                default: return true;
            }
        }
    }
}
