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
    internal class Phhr
    {
        internal static D1 GetPageUrl(D60 page)
        {
            var dataModel = new D1();
            var html = Obe.ReadHtmlSheet(page);
            var param = new D3 { Doc = Obe.AsHtmlDocument(html), Html = html, Guid = page.PageGuid, Url = page.ObjectUrl, ResUri = page.ResUrl.ToBothUri(page.ObjectUrl) };
            Fph.GetLinkUrl(param, ref dataModel);
            Fph.GetScriptUrl(param, ref dataModel);
            Fph.GetPictureUrl(param, ref dataModel);
            Fph.GetPictureUrlSrcset(param, ref dataModel);
            Fph.GetCssDocUrl(param, ref dataModel, ThemeSettingsHolder.DisplayOptions);
            Fph.GetFlashUrl(param, ref dataModel);
            Fph.GetFileUrl(param, ref dataModel);

            dataModel.A9 = Objects<D8, D9>(dataModel.A1.Where(IsSheet), p => p.LinkUrl, (p, o) => o.LinkUrlGuid = p.LinkGuid);
            dataModel.A10 = Objects<D10, D11>(dataModel.A2, p => p.ScriptUrl);
            dataModel.A11 = Objects<D16, D17>(dataModel.A4, p => p.PictureUrl);
            dataModel.A12 = Objects<D12, D13>(dataModel.A3, p => p.BgImgUrl);
            dataModel.A13 = Objects<D18, D19>(dataModel.A5, p => p.FontUrl);
            dataModel.A14 = Objects<D14, D15>(dataModel.A6, p => p.FlashUrl);
            return dataModel;
        }

        private static bool IsSheet(D8 link)
        {
            var rel = link.HtmlAttribute?.OwnerNode?.GetAttributeValue(Cx.En, "");
            return rel.IsContain("stylesheet") || link.LinkUrl.GetUrlExtension().IsEqual("css");
        }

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
