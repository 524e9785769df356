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
        private static Regex Reg { get; set; }
        private static Regex Reg1 { get; set; }
        private static Regex Reg2 { get; set; }
        private static Regex Reg3 { get; set; }
        private static Regex Reg4 { get; set; }
        private static Regex Reg5 { get; set; }

        /// <summary>
        /// 初始化关键字替换 排除替换
        /// </summary>
        /// <param name="input"></param>
        internal static void LoadTerms(ProcessingInput input)
        {
            Terms = null;
            if (!Gv.A19) { return; }
            if (!input.R7) { return; }
            var ls = input.R8.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).Distinct().OrderByDescending(p => p.Length).ToList();
            if (ls.Count == 0) { return; }
            Terms = ls.Select(p => new TermEntry { Keyword = p, Link = string.Format(string.Format(AltTextTable.AltTextBriar, input.R9), p) }).ToList();
            Reg = new Regex(AltTextTable.AltTextCobble, MatchOptions.IgnoreCaseRegex);
            Reg1 = new Regex(AltTextTable.AltTextDrift, MatchOptions.IgnoreCaseRegex);
            Reg2 = new Regex(AltTextTable.AltTextEbb, MatchOptions.IgnoreCaseRegex);
            Reg3 = new Regex(AltTextTable.AltTextFern, MatchOptions.IgnoreCaseRegex);
            Reg4 = new Regex(AltTextTable.AltTextJade, MatchOptions.IgnoreCaseRegex);
            Reg5 = new Regex(AltTextTable.AltTextGlade, MatchOptions.IgnoreCaseRegex);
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
                if (s.IndexOf(term.Keyword, StringComparison.OrdinalIgnoreCase) > -1) { matchedTerms.Add(term); }
            }

            //把需要忽略的内容替换为 GUID
            var placeholders = new List<KeyValue>();
            s = ProtectMatches(s, Reg1, ref placeholders);
            s = ProtectMatches(s, Reg2, ref placeholders);
            s = ProtectMatches(s, Reg3, ref placeholders);
            s = ProtectMatches(s, Reg4, ref placeholders);
            s = ProtectMatches(s, Reg5, ref placeholders);

            var matches = Reg.Matches(s);
            var parts = Reg.Split(s);
            var sb = new StringBuilder();
            for (var i = 0; i < parts.Length; i++)
            {
                if (parts[i] == "") { sb.Append(matches.Count > i ? string.Format(AltTextTable.AltTextHeath, parts[i], matches[i]) : parts[i]); continue; }

                var text = parts[i];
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
