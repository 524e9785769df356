/*
 * Parses "key|value" lines from input.E1 into pairs and applies them as plain string replacements
 * in order. LoadPairs sets the pairs to null whenever the input is empty or unusable, which makes
 * ApplyReplacements return its input.
 */
using System.Collections.Generic;
using System.Linq;
using DwrUtility;
using Tool.Models;

namespace Tool.Common
{
    internal class ReplacementRules
    {
        internal static List<KeyValue> ReplacementPairs { get; set; }


        internal static void LoadPairs(ProcessingInput input)
        {
            if (input == null || input.E1.IsWhiteSpace()) { ReplacementPairs = null; return; }
            if (!Gv.A19) { ReplacementPairs = null; return; }
            var ls = FileTextReader.SplitNonEmptyLines(input.E1).Select(p =>
            {
                // Lines without '|' are dropped and text after a second '|' is ignored, so "a|b|c"
                // maps "a" to "b"; keys and values are trimmed.
                var parts = p.Split('|');
                if (parts.Length <= 1) { return null; }
                return new KeyValue { Key = parts[0].Trim(), Value = parts[1].Trim() };
            }).Where(p => p != null).ToList();
            if (ls.Count == 0) { ReplacementPairs = null; return; }
            ReplacementPairs = ls;
        }

        internal static string ApplyReplacements(string s)
        {
            if (s.IsWhiteSpace()) { return s; }
            if (ReplacementPairs == null || ReplacementPairs.Count == 0) { return s; }
            // Pairs apply in list order, so later pairs see earlier results; blank keys are
            // skipped because Replace rejects an empty old value.
            return ReplacementPairs.Where(value => value != null && !value.Key.IsWhiteSpace()).Aggregate(s, (current, value) => current.Replace(value.Key, value.Value));
        }
    }
}
