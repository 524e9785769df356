/*
 * Turns keywords from input.R8 into link markup inside HTML text while leaving certain regions
 * alone. ApplyTerms records which keywords occur, swaps regions matched by the head, script,
 * style, title and link patterns for GUID placeholders, splits the rest on the tag pattern,
 * replaces keywords only in the text between tags, then restores the placeholders. LoadTerms must
 * run first, and while Terms is null text passes through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DwrUtility;
using Tool.Models;

namespace Tool.Common
{
    internal class TermReplacer
    {
        //关键字和替换内容
        private static List<TermEntry> Terms { get; set; }
        //忽略关键字正则
        private static Regex TagRegex { get; set; }
        private static Regex HeadRegex { get; set; }
        private static Regex ScriptRegex { get; set; }
        private static Regex StyleRegex { get; set; }
        private static Regex TitleRegex { get; set; }
        private static Regex LinkRegex { get; set; }

        /// <summary>
        /// 初始化关键字替换 排除替换
        /// </summary>
        /// <param name="input"></param>
        internal static void LoadTerms(ProcessingInput input)
        {
            // Only Terms is reset; the regexes keep their last values but are used only when Terms
            // is set.
            Terms = null;
            if (!Gv.A19) { return; }
            if (!input.R7) { return; }
            // Longest first, so in the joined alternation a longer keyword wins over a shorter one
            // it contains, e.g. "apple pie" before "apple".
            var ls = input.R8.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).Distinct().OrderByDescending(p => p.Length).ToList();
            if (ls.Count == 0) { return; }
            // The template is formatted twice: first with input.R9, then with the keyword.
            Terms = ls.Select(p => new TermEntry { Keyword = p, Link = string.Format(string.Format(AltTextTable.AltTextBriar, input.R9), p) }).ToList();
            TagRegex = new Regex(AltTextTable.AltTextCobble, MatchOptions.IgnoreCaseRegex);
            HeadRegex = new Regex(AltTextTable.AltTextDrift, MatchOptions.IgnoreCaseRegex);
            ScriptRegex = new Regex(AltTextTable.AltTextEbb, MatchOptions.IgnoreCaseRegex);
            StyleRegex = new Regex(AltTextTable.AltTextFern, MatchOptions.IgnoreCaseRegex);
            TitleRegex = new Regex(AltTextTable.AltTextJade, MatchOptions.IgnoreCaseRegex);
            LinkRegex = new Regex(AltTextTable.AltTextGlade, MatchOptions.IgnoreCaseRegex);
        }

        /// <summary>
        /// 处理 关键字
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        internal static string ApplyTerms(string s)
        {
            if (Terms == null) { return s; }

            //查询匹配的关键字
            var matchedTerms = new List<TermEntry>();
            foreach (var term in Terms)
            {
                // A case-insensitive presence check limits the later alternation to keywords that
                // actually occur.
                if (s.IndexOf(term.Keyword, StringComparison.OrdinalIgnoreCase) > -1) { matchedTerms.Add(term); }
            }

            //把需要忽略的内容替换为 GUID
            var placeholders = new List<KeyValue>();
            s = ProtectMatches(s, HeadRegex, ref placeholders);
            s = ProtectMatches(s, ScriptRegex, ref placeholders);
            s = ProtectMatches(s, StyleRegex, ref placeholders);
            s = ProtectMatches(s, TitleRegex, ref placeholders);
            s = ProtectMatches(s, LinkRegex, ref placeholders);

            var matches = TagRegex.Matches(s);
            // Matches and Split run on the same string, so part i is followed by match i and the
            // last part has none after it.
            var parts = TagRegex.Split(s);
            var sb = new StringBuilder();
            for (var i = 0; i < parts.Length; i++)
            {
                // Empty parts skip keyword work and only re-attach the tag that follows them.
                if (parts[i] == "") { sb.Append(matches.Count > i ? string.Format(AltTextTable.AltTextHeath, parts[i], matches[i]) : parts[i]); continue; }

                var text = parts[i];
                // The alternation is case-sensitive and the lookup uses exact equality, so only
                // the keyword's exact case gets linked, although the presence check above ignored
                // case.
                if (matchedTerms.Count > 0) { text = Regex.Replace(text, string.Join("|", matchedTerms.Select(p => Regex.Escape(p.Keyword))), m => matchedTerms.First(p => p.Keyword == m.Value).Link); }
                sb.Append(matches.Count > i ? string.Format(AltTextTable.AltTextHeath, text, matches[i]) : text);
            }

            s = sb.ToString();
            //还原
            foreach (var item in placeholders) { s = s.Replace(item.Key, item.Value); }

            return s;
        }

        //通过正则获取内容并替换为GUID 和字典
        private static string ProtectMatches(string s, Regex reg, ref List<KeyValue> kvs)
        {
            // Values are trimmed and deduplicated, so each gets one GUID placeholder, and Replace
            // swaps every copy of it in s.
            foreach (var value in reg.Matches(s).Cast<Match>().Select(p => p.Value.Trim()).Distinct().ToList())
            {
                var placeholder = string.Format(AltTextTable.AltTextIsle, Guid.NewGuid());
                s = s.Replace(value, placeholder);
                kvs.Add(new KeyValue(placeholder, value));
            }

            return s;
        }
    }
}
