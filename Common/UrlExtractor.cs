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
            // A new Regex is built on every call.
            var reg = new Regex(StringTable.TextValue005, MatchOptions.IgnoreCaseRegex);
            var match = reg.Match(line);
            if (match.Success)
            {
                var label = match.Value;
                // For "xLyz" with label "L" the parts are "x" and "yz"; a line that begins with
                // the label gives one part and no result, and a second label cuts parts[1] short.
                var parts = line.Split(new[] { label }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 1)
                {
                    var url = parts[1];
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
                var label = match.Value;
                var parts = line.Split(new[] { label }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 1)
                {
                    var url = parts[1];
                    if (!url.IsWhiteSpace())
                    {
                        if (!url.IsHttpUrl()) { url = "http://" + url; }
                        var uri = url.ToUri();
                        if (uri != null) { result = uri.Host + "/"; }
                    }
                }
            }

            return !result.IsWhiteSpace();
        }
    }
}
