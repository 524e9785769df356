using System;
using System.Text.RegularExpressions;
using DwrUtility;

namespace Tool.Common
{
    internal class UrlExtractor
    {
        internal static bool TryExtractUrl(string line, out string result)
        {
            result = null;
            var reg = new Regex(StringTable.TextValue005, MatchOptions.IgnoreCaseRegex);
            var match = reg.Match(line);
            if (match.Success)
            {
                var v1 = match.Value;
                var lc = line.Split(new[] { v1 }, StringSplitOptions.RemoveEmptyEntries);
                if (lc.Length > 1)
                {
                    var url = lc[1];
                    if (!url.IsWhiteSpace())
                    {
                        if (!url.IsHttpUrl()) { url = "http://" + url; }
                        result = url;
                    }
                }
            }

            return !result.IsWhiteSpace();
        }

        internal static bool TryExtractHost(string line, out string result)
        {
            result = null;
            var reg = new Regex(StringTable.TextValue006, MatchOptions.IgnoreCaseRegex);
            var match = reg.Match(line);
            if (match.Success)
            {
                var v1 = match.Value;
                var lc = line.Split(new[] { v1 }, StringSplitOptions.RemoveEmptyEntries);
                if (lc.Length > 1)
                {
                    var url = lc[1];
                    if (!url.IsWhiteSpace())
                    {
                        if (!url.IsHttpUrl()) { url = "http://" + url; }
                        var u1 = url.ToUri();
                        if (u1 != null) { result = u1.Host + "/"; }
                    }
                }
            }

            return !result.IsWhiteSpace();
        }
    }
}
