/*
 * Splits text at marker strings read from one file and joins the pieces with random filler strings
 * read from another. LoadSeparatorConfig must run first: it clears Settings and sets it only when
 * both files yield lines, the count is positive and the Gv checks pass, so otherwise
 * InsertSeparators returns text unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tool.Models;
using DwrUtility;

namespace Tool.Common
{
    internal class SeparatorInserter
    {
        private static SeparatorSettingsModel Settings { get; set; }

        /// <summary>
        /// 执行替换
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        internal static string InsertSeparators(string s)
        {
            if (Settings == null) { return s; }
            if (!Settings.Enabled) { return s; }
            return InsertBetween(s, Settings.Markers, Settings.Fillers, Settings.Count);
        }

        /// <summary>
        /// 替换段落
        /// </summary>
        /// <param name="s"></param>
        /// <param name="markers"></param>
        /// <param name="fillers"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private static string InsertBetween(string s, List<string> markers, List<string> fillers, int count)
        {
            // Only markers present in s take part in the split; if none occur, s comes back as is.
            var found = markers.Where(p => s.Contains(p)).ToList();
            if (found.Count == 0) { return s; }
            // Markers are removed by the split: "x<M>y" on marker "<M>" gives "x" and "y", which
            // are rejoined with filler in between.
            var segments = s.Split(found.ToArray(), StringSplitOptions.None).ToList();
            var sb = new StringBuilder();
            for (var i = 0; i < segments.Count; i++)
            {
                if (i > 0)
                {
                    // Each gap draws its own fillers, sized by ListHelpers.RandomCount(count), so
                    // separators differ from gap to gap.
                    var separator = string.Join("", ListHelpers.RandomItems(fillers, ListHelpers.RandomCount(count)));
                    sb.Append(separator);
                }
                sb.Append(segments[i]);
            }
            return sb.ToString();
        }

        internal static void LoadSeparatorConfig(ProcessingInput input)
        {
            // Cleared first so every early return leaves the feature disabled.
            Settings = null;
            if (!Gv.A19) { return; }
            if (input.Q1.IsWhiteSpace() || input.Q2.IsWhiteSpace() || input.Q3 <= 0) { return; }
            if (!System.IO.File.Exists(input.Q1) || !System.IO.File.Exists(input.Q2)) { return; }
            var markers = FileTextReader.ReadNonEmptyLines(input.Q1);
            var fillers = FileTextReader.ReadNonEmptyLines(input.Q2);
            if (markers.Count == 0 || fillers.Count == 0) { return; }
            // When Gv.A15 is set, a message is logged and the feature stays off.
            if (Gv.A15)
            {
                Logger.Log(MessageKeys.Pl);
                return;
            }

            var context = new Ckx();
            context.McId = Gv.A7;
            var codes = Gv.A8;
            var hash = EncryptionHelper.Md5Encrypt(context.McId).ToArray();
            // Compares one character of an entry in Gv.A8 with one character of the MD5 hex of
            // Gv.A7; on a mismatch a message is logged and Settings stays null.
            if (!(codes[Ns.O + Ns.E].Substring(Ns.I, Ns.I) == hash[Ns.O + Ns.E + Ns.T].ToString()))
            {
                Logger.Log(MessageKeys.Ys);
                return;
            }

            Settings = new SeparatorSettingsModel { Enabled = true, Markers = markers, Fillers = fillers, Count = input.Q3 };
        }
    }
}
