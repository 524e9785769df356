// Stand-in for the DwrRestSharp library (reading and setting a page's declared charset), written from its callers in this project.
using System.Text.RegularExpressions;

namespace DwrRestSharp.HtmlSheet
{
    internal static class HtmlSheetExtension
    {
        private static readonly Regex Charset = new Regex(@"(<meta\b[^>]*?charset\s*=\s*[""']?)([\w-]+)", RegexOptions.IgnoreCase);

        private static readonly Regex Head = new Regex(@"<head\b[^>]*>", RegexOptions.IgnoreCase);

        internal static string GetEncodingByHtml(string html)
        {
            var match = html == null ? Match.Empty : Charset.Match(html);
            return match.Success ? match.Groups[2].Value : null;
        }

        internal static string ReplateHtmlCharsetEncoding(string html, string name)
        {
            if (Charset.IsMatch(html)) { return Charset.Replace(html, m => m.Groups[1].Value + name, 1); }
            var meta = $"<meta charset=\"{name}\">";
            var head = Head.Match(html);
            return head.Success ? html.Insert(head.Index + head.Length, meta) : meta + html;
        }
    }
}
