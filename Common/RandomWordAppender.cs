/*
 * Turns lines from the file at input.F1 into formatted link snippets, then inserts a random subset
 * of them before a marker in text. LoadRandomWords must run before AppendRandomWords; any rejected
 * input resets Settings to a disabled state, so text passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DwrUtility;
using Tool.Models;

namespace Tool.Common
{
    internal class RandomWordAppender
    {
        private static RandomWordSettingsModel Settings { get; set; }
        private static void Reset() { Settings = new RandomWordSettingsModel { Enabled = false, Links = new List<string>(), Count = 0, NewWindow = true }; }
        internal static void LoadRandomWords(ProcessingInput input)
        {
            if (!Gv.A19) { Reset(); return; }
            if (input == null) { Reset(); return; }
            if (input.F1.IsWhiteSpace() || !System.IO.File.Exists(input.F1)) { Reset(); return; }
            // Lines made only of '|' are dropped; "a|b" uses "a" and "b" as the two format parts,
            // and a lone "a" fills both.
            var ls = FileTextReader.ReadNonEmptyLines(input.F1).Where(p => p.Trim('|') != "").Select(p =>
            {
                var parts = p.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                var suffix = input.F3 ? " " + StringTable.TextValue002 : "";
                var text = parts[parts.Length > 1 ? 1 : 0];
                return string.Format(StringTable.TextValue003, parts[0], suffix, text);
            }).ToList();
            // A count of zero or less disables the feature even when links loaded.
            if (ls.Count == 0 || input.F2 <= 0) { Reset(); return; }
            Settings = new RandomWordSettingsModel { Enabled = true, Links = ls, Count = input.F2, NewWindow = input.F3 };
        }

        internal static string AppendRandomWords(string s)
        {
            if (Settings == null || !Settings.Enabled) { return s; }
            // Ordering by fresh GUIDs shuffles the links; Take returns all of them when Count
            // exceeds their number.
            var words = Settings.Links.OrderBy(p => Guid.NewGuid()).Take(Settings.Count).ToList();
            var joined = string.Join(" ", words);
            // The snippet goes before every occurrence of the marker, and the marker itself is
            // kept.
            return s.Replace(StringTable.TextValue004, joined + StringTable.TextValue004);
        }
    }
}
