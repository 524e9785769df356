/*
 * Rewrites links in a page's source text. UrlMaps, given at construction, supplies saved locations
 * by URL. MatchLink builds href, URL and saved-path triples from MatchedLinks and replaces each
 * href in the text.
 */
using System.Collections.Generic;
using System.Linq;
using Tool.Common;
using Tool.Models;

namespace Tool.Handler
{
    /// <summary>
    /// 源码正则匹配的链接替换
    /// </summary>
    internal class MatchedLinkWriter
    {
        private readonly UrlMaps dict;

        internal MatchedLinkWriter(UrlMaps dict)
        {
            this.dict = dict;
        }

        internal string MatchLink(D6 page, string text, MatchedLinks ml, ref List<MapEntry> mums)
        {
            // Page links take their saved value straight from PagesByUrl; sheets, scripts,
            // pictures and files go through Saved.
            var links = ml.Page.Select(p => (p.PageHyperLink, p.PageHyperLinkToUrl, dict.PagesByUrl.GetValueOrDefault(p.PageHyperLinkToUrl)))
                .Concat(ml.Link.Select(p => (p.LinkHref, p.LinkUrl, Saved(dict.SheetsByUrl, p.LinkUrl))))
                .Concat(ml.Script.Select(p => (p.ScriptHref, p.ScriptUrl, Saved(dict.ScriptsByUrl, p.ScriptUrl))))
                .Concat(ml.Picture.Select(p => (p.PictureHref, p.PictureUrl, Saved(dict.PicturesByUrl, p.PictureUrl))))
                .Concat(ml.File.Select(p => (p.FileHref, p.FileUrl, Saved(dict.FilesByUrl, p.FileUrl))));
            // Empty hrefs are dropped and the first triple per href is kept. Longest hrefs go
            // first, so replacing "a.css" cannot break a later match on "css/a.css".
            foreach (var (href, url, saved) in links.Where(p => !string.IsNullOrEmpty(p.Item1)).GroupBy(p => p.Item1).Select(p => p.First()).OrderByDescending(p => p.Item1.Length).ToList())
            {
                // A saved item is linked by its path relative to the page file, otherwise by its
                // original URL; either value passes through Obe.AddMap with mums.
                text = text.Replace(href, Obe.AddMap(saved == null ? url : Obe.RelativePath(page.FilePath + page.FileName, saved), mums));
            }

            return text;
        }

        internal static string Saved<T>(Dictionary<string, T> objects, string url) where T : ResultItem
        {
            // Yields FilePath plus FileName only when the URL is found and both parts are
            // non-null; otherwise it yields null.
            return objects.TryGetValue(url, out var item) && item?.FilePath != null && item.FileName != null ? item.FilePath + item.FileName : null;
        }
    }
}
