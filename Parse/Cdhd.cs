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
    internal class Cdhd
    {
        private static readonly Regex Url = new Regex(@"url\(\s*[""']?([^""')]+?)[""']?\s*\)", RegexOptions.IgnoreCase);

        /// <summary>
        /// 背景图片, 字体, @import
        /// </summary>
        internal static void Gu(D5 param, ref D1 dataModel, DisplayOptionsModel pm)
        {
            Walk(param, param.Doc.Children, dataModel, pm);
        }

        /// <summary>
        /// 读取未下载的样式表, 收集其中的背景图片, 字体和 @import 并下载
        /// </summary>
        internal static void Gcl(ref D1 dataModel, Func<string, string> grc, Action<D22> report, Action<IEnumerable<ResultItem>, Tem> download, Dym dym)
        {
            var sheets = dataModel.A9.ToDict(p => p.ObjectUrl ?? "", p => p);
            var read = new HashSet<string>();
            for (var i = 0; i < dataModel.A1.Count; i++)
            {
                var link = dataModel.A1[i];
                if (link.IsDownload || link.LinkUrl == null || !sheets.ContainsKey(link.LinkUrl)) { continue; }
                link.IsDownload = true;
                if (!read.Add(link.LinkUrl)) { continue; }
                Obe.Msg(report, $"{Tz.Hf} {link.LinkUrl}");
                var text = grc(link.LinkUrl);
                if (text == null) { continue; }

                var found = new D1();
                Gu(new D5 { Doc = Obe.AsStyleSheet(text), Guid = link.PageGuid, Url = link.LinkUrl, Uri = Obe.ToUr(link.LinkUrl) }, ref found, ThemeSettingsHolder.DisplayOptions);
                dataModel.A1.AddRange(found.A1);
                dataModel.A3.AddRange(found.A3);
                dataModel.A5.AddRange(found.A5);

                var images = New<D13>(found.A3.Select(p => p.BgImgUrl), dataModel.A12);
                var fonts = New<D19>(found.A5.Select(p => p.FontUrl), dataModel.A13);
                var imports = found.A1.Where(p => !sheets.ContainsKey(p.LinkUrl)).ToDict(p => p.LinkUrl, p => new D9
                {
                    Guid = Guid.NewGuid(),
                    LinkUrlGuid = p.LinkGuid,
                    ObjectUrl = p.LinkUrl,
                    FileCustomType = (int)Vl.Ckb
                }).Values.ToList();
                imports.ForEach(p => sheets[p.ObjectUrl] = p);
                dataModel.A9.AddRange(imports);

                download(images, Tem.BgImg);
                download(fonts, Tem.Font);
                download(imports, Tem.Link);
            }
        }

        private static List<T> New<T>(IEnumerable<string> urls, List<T> known) where T : ResultItem, new()
        {
            var list = urls.Distinct().Where(u => !known.Exists(p => p.ObjectUrl == u)).Select(u => new T { Guid = Guid.NewGuid(), ObjectUrl = u }).ToList();
            known.AddRange(list);
            return list;
        }

        private static void Walk(D5 param, IEnumerable<IStylesheetNode> nodes, D1 dataModel, DisplayOptionsModel pm)
        {
            foreach (var node in nodes)
            {
                if (node is IStyleRule rule && pm.BgImg)
                {
                    foreach (var (href, url) in Urls(param, rule.Style.Select(p => p.Value)))
                    {
                        dataModel.A3.Add(new D12 { BgImgGuid = Guid.NewGuid(), PageGuid = param.Guid, PageUrl = param.Url, BgImgHref = href, BgImgUrl = url });
                    }
                }
                else if (node is IFontFaceRule font && pm.Font)
                {
                    foreach (var (href, url) in Urls(param, new[] { font.Source }))
                    {
                        dataModel.A5.Add(new D18 { FontGuid = Guid.NewGuid(), PageGuid = param.Guid, PageUrl = param.Url, FontHref = href, FontUrl = url });
                    }
                }
                else if (node is IImportRule import && pm.Link)
                {
                    var url = param.Uri.Tru(import.Href);
                    if (url != null)
                    {
                        dataModel.A1.Add(new D8 { LinkGuid = Guid.NewGuid(), PageGuid = param.Guid, PageUrl = param.Url, LinkHref = import.Href, LinkUrl = url, LinkType = 1 });
                    }
                }
                else if (node is IGroupingRule group)
                {
                    Walk(param, group.Children, dataModel, pm);
                }
            }
        }

        private static IEnumerable<(string href, string url)> Urls(D5 param, IEnumerable<string> values)
        {
            return values.Where(p => p != null).SelectMany(p => Url.Matches(p)).Select(m => m.Groups[1].Value.Trim())
                .Where(p => !p.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
                .Select(href => (href, url: param.Uri.Tru(href))).Where(p => p.url != null);
        }
    }
}
