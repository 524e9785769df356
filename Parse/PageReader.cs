/*
 * Turns a downloaded page into a ParseResult of the resources it references. GetPageUrl wraps the
 * page's HTML, parsed document, id and URLs in one PageParam, lets each PageParser step fill link
 * lists on the shared result, then turns each list into items with fresh Guids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DwrUtility;
using DwrUtility.Lists;
using Tool.Common;
using Tool.Models;

namespace Tool.Parse
{
    /// <summary>
    /// 解析下载的页面
    /// </summary>
    internal class PageReader
    {
        internal static ParseResult GetPageUrl(D60 page)
        {
            var dataModel = new ParseResult();
            var html = Obe.ReadHtml(page);
            var param = new PageParam { Doc = Obe.AsHtmlDocument(html), Html = html, Guid = page.PageGuid, Url = page.ObjectUrl, ResUri = page.ResUrl.ToBothUri(page.ObjectUrl) };
            // The parsers must fill the result's link lists before the conversions below read
            // them.
            PageParser.GetLinkUrl(param, ref dataModel);
            PageParser.GetScriptUrl(param, ref dataModel);
            PageParser.GetPictureUrl(param, ref dataModel);
            PageParser.GetPictureUrlSrcset(param, ref dataModel);
            PageParser.GetCssDocUrl(param, ref dataModel, ThemeSettingsHolder.DisplayOptions);
            PageParser.GetFlashUrl(param, ref dataModel);
            PageParser.GetFileUrl(param, ref dataModel);

            // Only links passing IsSheet become sheets, and only sheet items keep their link's
            // LinkGuid.
            dataModel.Sheets = Objects<D8, D9>(dataModel.SheetLinks.Where(IsSheet), p => p.LinkUrl, (p, o) => o.LinkUrlGuid = p.LinkGuid);
            dataModel.Scripts = Objects<D10, D11>(dataModel.ScriptLinks, p => p.ScriptUrl);
            dataModel.Pictures = Objects<D16, D17>(dataModel.PictureLinks, p => p.PictureUrl);
            dataModel.BgImgs = Objects<D12, D13>(dataModel.BgImgLinks, p => p.BgImgUrl);
            dataModel.Fonts = Objects<D18, D19>(dataModel.FontLinks, p => p.FontUrl);
            dataModel.Flashes = Objects<D14, D15>(dataModel.FlashLinks, p => p.FlashUrl);
            return dataModel;
        }

        /// <summary>
        /// Either test is enough: the owner element's attribute value containing "stylesheet", or a
        /// css URL extension.
        /// </summary>
        private static bool IsSheet(D8 link)
        {
            var rel = link.HtmlAttribute?.OwnerNode?.GetAttributeValue(Cx.En, "");
            return rel.IsContain("stylesheet") || link.LinkUrl.GetUrlExtension().IsEqual("css");
        }

        /// <summary>
        /// Builds one TO per URL key from ToDict, with a new Guid, the key as ObjectUrl, and set
        /// applied to the reference kept for that key.
        /// </summary>
        private static List<TO> Objects<TR, TO>(IEnumerable<TR> references, Func<TR, string> url, Action<TR, TO> set = null) where TO : ResultItem, new()
        {
            return references.ToDict(url, p => p).Select(p =>
            {
                var item = new TO { Guid = Guid.NewGuid(), ObjectUrl = p.Key };
                set?.Invoke(p.Value, item);
                return item;
            }).ToList();
        }
    }
}
