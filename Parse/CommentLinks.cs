/*
 * Finds script src and link href values inside HTML comments, whose content HtmlAgilityPack keeps
 * as text rather than elements. GetComments lists comment nodes at any depth, and the two regex
 * methods then run over each comment's text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Tool.Parse
{
    /// <summary>
    /// 注释中的脚本和样式表
    /// </summary>
    internal class CommentLinks
    {
        /// <summary>
        /// Captures the first src value of a script tag, quoted or unquoted, ending at a quote,
        /// whitespace or &gt;; case is ignored.
        /// </summary>
        private static readonly Regex ScriptSrc = new Regex(@"<script\b[^>]*?\bsrc\s*=\s*[""']?([^""'\s>]+)", RegexOptions.IgnoreCase);

        private static readonly Regex LinkHref = new Regex(@"<link\b[^>]*?\bhref\s*=\s*[""']?([^""'\s>]+)", RegexOptions.IgnoreCase);

        internal static IEnumerable<HtmlNode> GetComments(HtmlDocument doc) => doc.DocumentNode.Descendants().Where(p => p.NodeType == HtmlNodeType.Comment).ToList();

        internal static IEnumerable<string> GetCommentScriptSrc(string text) => ScriptSrc.Matches(text).Select(m => m.Groups[1].Value).ToList();

        internal static IEnumerable<string> GetCommentLinkHref(string text) => LinkHref.Matches(text).Select(m => m.Groups[1].Value).ToList();
    }
}
