/*
 * Extracts background-image, font and @import URLs from ExCSS stylesheets and follows linked
 * sheets. GetUrls walks a sheet's rules, recursing into grouping rules, resolves each url() or
 * import href against SheetParam.Uri and appends records to a ParseResult. ReadLinkedSheets loops
 * over SheetLinks, fetches each unread sheet through getText, runs GetUrls on it, turns new URLs
 * into result objects and passes them to the download callback; imports it appends are reached
 * later in the same loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DwrUtility.Lists;
using ExCSS;
using Tool.Common;
using Tool.Models;

namespace Tool.Parse
{
    /// <summary>
    /// 样式表中的链接
    /// </summary>
    internal class CssLinkParser
    {
        /// <summary>
        /// Captures the inner text of url(...), allowing optional quotes and spaces: for url(
        /// 'a.png' ) group 1 is a.png, and the lazy body stops before a closing quote or
        /// parenthesis.
        /// </summary>
        private static readonly Regex Url = new Regex(@"url\(\s*[""']?([^""')]+?)[""']?\s*\)", RegexOptions.IgnoreCase);

        /// <summary>
        /// 背景图片, 字体, @import
        /// </summary>
        internal static void GetUrls(SheetParam param, ref ParseResult dataModel, DisplayOptionsModel options)
        {
            // dataModel is taken by ref, but only its lists are appended to; the reference is
            // never replaced.
            Walk(param, param.Doc.Children, dataModel, options);
        }

        /// <summary>
        /// 读取未下载的样式表, 收集其中的背景图片, 字体和 @import 并下载
        /// </summary>
        internal static void ReadLinkedSheets(ref ParseResult dataModel, Func<string, string> getText, Action<ProgressMessage> report, Action<IEnumerable<ResultItem>, ObjectType> download, DownloadOptions downloadOptions)
        {
            // Known sheets keyed by URL, with a null ObjectUrl keyed as empty string; only links
            // whose LinkUrl is in this index are read, and new imports are added to it below.
            var sheets = dataModel.Sheets.ToDict(p => p.ObjectUrl ?? "", p => p);
            // URLs already fetched during this call, so several links to one sheet cause a single
            // read.
            var read = new HashSet<string>();
            // An indexed for loop rather than foreach, because SheetLinks grows inside the loop:
            // imports found in a sheet are appended and visited in later iterations, so @import
            // chains are followed breadth-first without modifying a list under an enumerator.
            for (var i = 0; i < dataModel.SheetLinks.Count; i++)
            {
                var link = dataModel.SheetLinks[i];
                // Skips links already handled, links without a URL, and links whose URL has no
                // Sheets entry.
                if (link.IsDownload || link.LinkUrl == null || !sheets.ContainsKey(link.LinkUrl)) { continue; }
                // Marked before reading, so a duplicate or failed fetch is not attempted again on
                // a later pass.
                link.IsDownload = true;
                // A second link to the same URL is marked done but not read again.
                if (!read.Add(link.LinkUrl)) { continue; }
                Obe.Report(report, $"{Tz.Hf} {link.LinkUrl}");
                // A null result from getText skips the sheet; the link stays marked as handled.
                var text = getText(link.LinkUrl);
                if (text == null) { continue; }

                // A fresh ParseResult holds only this sheet's findings, so only they are turned
                // into new objects below; the switches come from
                // ThemeSettingsHolder.DisplayOptions.
                var found = new ParseResult();
                // Relative URLs resolve against the sheet's own URL, while PageGuid is carried
                // over from the link so found records stay tied to the originating page.
                GetUrls(new SheetParam { Doc = Obe.AsStyleSheet(text), Guid = link.PageGuid, Url = link.LinkUrl, Uri = Obe.ToUri(link.LinkUrl) }, ref found, ThemeSettingsHolder.DisplayOptions);
                dataModel.SheetLinks.AddRange(found.SheetLinks);
                dataModel.BgImgLinks.AddRange(found.BgImgLinks);
                dataModel.FontLinks.AddRange(found.FontLinks);

                // Only URLs not already in BgImgs or Fonts become new items; NewObjects also
                // appends them to those lists.
                var images = NewObjects<D13>(found.BgImgLinks.Select(p => p.BgImgUrl), dataModel.BgImgs);
                var fonts = NewObjects<D19>(found.FontLinks.Select(p => p.FontUrl), dataModel.Fonts);
                // Imports whose URL is not yet a known sheet become D9 items keyed by URL, with
                // LinkUrlGuid pointing back to the D8 link; Walk drops unresolvable imports, so
                // LinkUrl is never null here.
                var imports = found.SheetLinks.Where(p => !sheets.ContainsKey(p.LinkUrl)).ToDict(p => p.LinkUrl, p => new D9
                {
                    Guid = Guid.NewGuid(),
                    LinkUrlGuid = p.LinkGuid,
                    ObjectUrl = p.LinkUrl,
                    FileCustomType = (int)FileKind.Ckb
                }).Values.ToList();
                // Registered in the index before the loop continues, so the appended import links
                // pass the ContainsKey check when reached and a later sheet importing the same URL
                // creates no second D9.
                imports.ForEach(p => sheets[p.ObjectUrl] = p);
                dataModel.Sheets.AddRange(imports);

                // Each batch may be empty when the sheet held nothing new.
                download(images, ObjectType.BgImg);
                download(fonts, ObjectType.Font);
                download(imports, ObjectType.Link);
            }
        }

        /// <summary>
        /// Returns distinct URLs absent from known as new items with fresh Guids and appends them
        /// to known; urls [a, a, b] with b already known yields a single new item for a.
        /// </summary>
        private static List<T> NewObjects<T>(IEnumerable<string> urls, List<T> known) where T : ResultItem, new()
        {
            // Exists scans known once per distinct URL, so the cost grows with the product of the
            // two sizes.
            var list = urls.Distinct().Where(u => !known.Exists(p => p.ObjectUrl == u)).Select(u => new T { Guid = Guid.NewGuid(), ObjectUrl = u }).ToList();
            known.AddRange(list);
            return list;
        }

        private static void Walk(SheetParam param, IEnumerable<IStylesheetNode> nodes, ParseResult dataModel, DisplayOptionsModel options)
        {
            foreach (var node in nodes)
            {
                if (node is IStyleRule rule && options.BgImg)
                {
                    // Every declaration value of the rule is scanned, not only background
                    // properties, so any url() in a style rule is recorded as a background image.
                    foreach (var (href, url) in Urls(param, rule.Style.Select(p => p.Value)))
                    {
                        dataModel.BgImgLinks.Add(new D12 { BgImgGuid = Guid.NewGuid(), PageGuid = param.Guid, PageUrl = param.Url, BgImgHref = href, BgImgUrl = url });
                    }
                }
                else if (node is IFontFaceRule font && options.Font)
                {
                    // A font-face Source may list several url() entries; each resolvable one
                    // becomes its own D18.
                    foreach (var (href, url) in Urls(param, new[] { font.Source }))
                    {
                        dataModel.FontLinks.Add(new D18 { FontGuid = Guid.NewGuid(), PageGuid = param.Guid, PageUrl = param.Url, FontHref = href, FontUrl = url });
                    }
                }
                else if (node is IImportRule import && options.Link)
                {
                    // Import hrefs are plain strings rather than url() text, so they are resolved
                    // directly; ones ToAbsoluteUrl cannot resolve are dropped.
                    var url = param.Uri.ToAbsoluteUrl(import.Href);
                    if (url != null)
                    {
                        dataModel.SheetLinks.Add(new D8 { LinkGuid = Guid.NewGuid(), PageGuid = param.Guid, PageUrl = param.Url, LinkHref = import.Href, LinkUrl = url, LinkType = 1 });
                    }
                }
                else if (node is IGroupingRule group)
                {
                    // Nested rules use the same SheetParam, so they resolve against the same base
                    // and belong to the same page.
                    Walk(param, group.Children, dataModel, options);
                }
            }
        }

        /// <summary>
        /// Yields each url() target as a pair of trimmed href and absolute URL, dropping null
        /// values, data: URIs and hrefs that do not resolve. The query is deferred and runs when
        /// the caller's foreach enumerates it.
        /// </summary>
        private static IEnumerable<(string href, string url)> Urls(SheetParam param, IEnumerable<string> values)
        {
            return values.Where(p => p != null).SelectMany(p => Url.Matches(p)).Select(m => m.Groups[1].Value.Trim())
                .Where(p => !p.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
                .Select(href => (href, url: param.Uri.ToAbsoluteUrl(href))).Where(p => p.url != null);
        }
    }
}
