using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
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
