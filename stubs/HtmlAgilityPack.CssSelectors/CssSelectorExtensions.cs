// Stand-in for the HtmlAgilityPack.CssSelectors library, written from its callers in this project:
// QuerySelector / QuerySelectorAll for the forms tag, [attr], tag[attr], tag[attr=value] and comma lists.
// It sits in the global namespace because CopyWriter calls it on an HtmlDocument without importing any namespace for it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

internal static class CssSelectorExtensions
{
    private static readonly Regex Part = new Regex(@"^\s*([\w-]*)\s*(?:\[\s*([\w-]+)\s*(?:=\s*[""']?([^""'\]]*)[""']?\s*)?\])?\s*$");

    internal static HtmlNode QuerySelector(this HtmlDocument doc, string selector) => doc.QuerySelectorAll(selector).FirstOrDefault();

    internal static IList<HtmlNode> QuerySelectorAll(this HtmlDocument doc, string selector)
    {
        var parts = selector.Split(',').Select(p => Part.Match(p)).Where(m => m.Success).ToList();
        return doc.DocumentNode.Descendants().Where(node => node.NodeType == HtmlNodeType.Element && parts.Any(m => IsMatch(node, m))).ToList();
    }

    private static bool IsMatch(HtmlNode node, Match m)
    {
        var tag = m.Groups[1].Value;
        if (tag.Length > 0 && !string.Equals(node.Name, tag, StringComparison.OrdinalIgnoreCase)) { return false; }
        if (!m.Groups[2].Success) { return tag.Length > 0; }
        var attribute = node.Attributes.FirstOrDefault(a => string.Equals(a.Name, m.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
        return attribute != null && (!m.Groups[3].Success || string.Equals(attribute.Value, m.Groups[3].Value, StringComparison.OrdinalIgnoreCase));
    }
}
