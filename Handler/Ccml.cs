using System.Collections.Generic;
using System.Linq;
using Tool.Common;
using Tool.Models;

namespace Tool.Handler
{
    /// <summary>
    /// 源码正则匹配的链接替换
    /// </summary>
    internal class Ccml
    {
        private readonly Dict dict;

        internal Ccml(Dict dict)
        {
            this.dict = dict;
        }

        internal string MatchLink(D6 page, string text, Ml ml, ref List<Mum> mums)
        {
            var links = ml.Page.Select(p => (p.PageHyperLink, p.PageHyperLinkToUrl, dict.A8ObjectUrl.GetValueOrDefault(p.PageHyperLinkToUrl)))
                .Concat(ml.Link.Select(p => (p.LinkHref, p.LinkUrl, Saved(dict.A9ObjectUrl, p.LinkUrl))))
                .Concat(ml.Script.Select(p => (p.ScriptHref, p.ScriptUrl, Saved(dict.A10ObjectUrl, p.ScriptUrl))))
                .Concat(ml.Picture.Select(p => (p.PictureHref, p.PictureUrl, Saved(dict.A11ObjectUrl, p.PictureUrl))))
                .Concat(ml.File.Select(p => (p.FileHref, p.FileUrl, Saved(dict.A15ObjectUrl, p.FileUrl))));
            foreach (var (href, url, saved) in links.Where(p => !string.IsNullOrEmpty(p.Item1)).GroupBy(p => p.Item1).Select(p => p.First()).OrderByDescending(p => p.Item1.Length).ToList())
            {
                text = text.Replace(href, Obe.AddMap(saved == null ? url : Obe.Trp(page.FilePath + page.FileName, saved), mums));
            }

            return text;
        }

        internal static string Saved<T>(Dictionary<string, T> objects, string url) where T : ResultItem
        {
            return objects.TryGetValue(url, out var item) && item?.FilePath != null && item.FileName != null ? item.FilePath + item.FileName : null;
        }
    }
}
