/*
 * Compiles one pattern per line of input.G1 and removes all their matches from text, in order.
 * LoadExcludePatterns must run first; if any pattern fails to compile, none are kept and a message
 * is logged, so RemoveExcluded leaves text unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Tool.Models;
using DwrUtility;

namespace Tool.Common
{
    /// <summary>
    /// 删除正则
    /// </summary>
    internal class RegexFilter
    {
        private static List<Regex> Patterns { get; set; }
        private static void Clear() { Patterns = null; }

        ///<summary>
        ///初始化多个正则
        ///</summary>
        internal static void LoadExcludePatterns(ProcessingInput input)
        {
            if (!Gv.A19) { Clear(); return; }
            if (input.G1.IsWhiteSpace()) { Clear(); return; }
            // Only "\r\n" separates patterns, so text with bare '\n' breaks stays a single
            // pattern.
            var ls = input.G1.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Where(p => !p.IsWhiteSpace()).Select(p => p.Trim())
                .ToList();
            if (ls.Count == 0) { Clear(); return; }
            var reg = new List<Regex>();
            try
            {
                // Patterns is assigned only after every pattern compiles, so a bad pattern never
                // leaves a partial list.
                reg.AddRange(ls.Select(pattern => new Regex(pattern, MatchOptions.IgnoreCaseRegex)));
                Patterns = reg;
            }
            catch (Exception)
            {
                Clear();
                Logger.Log(StringTable.TextValue001);
            }
        }


        /// <summary>
        /// 移除内容
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        internal static string RemoveExcluded(string s)
        {
            if (Patterns == null || Patterns.Count == 0) { return s; }
            // Each pattern runs on the previous result, so one removal can create new matches for
            // later patterns.
            return Patterns.Aggregate(s, (current, regex) => regex.Replace(current, ""));
        }
    }
}
