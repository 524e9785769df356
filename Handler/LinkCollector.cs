using DwrUtility;
using DwrUtility.Lists;
using DwrUtility.TaskExt;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tool.Common;
using Tool.DataAccess;
using Tool.Models;
using Tool.Parse;
using Tool.Service;

namespace Tool.Handler
{
    internal class LinkCollector
    {
        private static readonly DownloadDa DownloadDb = new DownloadDa();

        private static readonly UrlDa UrlDb = new UrlDa();

        internal static void Collect(DownloadOptions downloadOptions, Action<ProgressMessage> report)
        {
            // Nothing is collected in Gf or YanMan mode.
            if (RunSettings.Mode == ProcessType.Gf) return;
            if (RunSettings.Mode == ProcessType.YanMan) return;
            var rows = DownloadDb.GetList<D60>();
            // Gm mode skips page parsing and only builds the file list.
            if (RunSettings.Mode != ProcessType.Gm)
            {
                Obe.Report(report, Bp.Ia);
                ParsePages(rows, report, downloadOptions);
            }
            var l = rows.Where(p =>
            {
                if (p.FileCustomType == (int)FileKind.Sc) return true;
                if (RunSettings.FileListTakesPictures && p.FileCustomType == (int)FileKind.Sp) return true;
                if (RunSettings.Mode == ProcessType.Gm && p.FileCustomType == (int)FileKind.Sp) return true;
                return false;
            }).ToDict(p => p.ObjectUrl ?? "", p => p).Select(m => new D20
            {
                FileUrlGuid = Guid.NewGuid(),
                ObjectUrl = m.Value.ObjectUrl,
                ContentType = m.Value.ContentType,
                FileExtensionName = m.Value.FileExtensionName,
                TempFilePath = m.Value.TempFilePath,
                TempFileName = m.Value.TempFileName,
                HttpStatusCode = m.Value.HttpStatusCode,
                FileCustomType = m.Value.FileCustomType,
                ResUrl = m.Value.ResUrl,
                IsDown = File.Exists(RunSettings.DownloadRoot + m.Value.TempFilePath + m.Value.TempFileName)
            }).ToList();

            // Adds file URLs that have no entry in l as bare rows with no content type; the left
            // join keeps only the unmatched ones.
            var r = UrlDb.GetList<D20A>().ToDict(p => p.FileUrl ?? "", p => p).Select(p => p.Value).ToList()
                .LeftJoin(l, m => m.FileUrl, m => m.ObjectUrl, (p, q) => new { p, q }).Where(m => m.q == null)
                .Select(m => new D20
                {
                    FileUrlGuid = Guid.NewGuid(),
                    ObjectUrl = m.p.FileUrl,
                    ContentType = null,
                    FileExtensionName = null
                }).ToList();
            l.AddRange(r);
            if (l.Count > 0)
            {
                var d = UrlDb.GetList<D20>();
                // When FileMatchOptions.Comparer equals MatchOptions.IgnoreCase, URLs already stored are matched without regard to
                // case.
                var ct = FileMatchOptions.Comparer == MatchOptions.IgnoreCase
                    ? l.Except(d, p => p.ObjectUrl?.ToLower(), p => p.ObjectUrl?.ToLower()).ToList()
                    : l.Except(d, p => p.ObjectUrl, p => p.ObjectUrl).ToList();
                UrlDb.InsertBulk(ct);
            }
        }

        private static void ParsePages(List<D60> rows, Action<ProgressMessage> report, DownloadOptions downloadOptions)
        {
            if (!TempFolder.Exists()) return;
            Obe.Report(report, Tw.Ak);
            var pl = UrlDb.GetList<D21>().Select(p => p.PageGuid).Distinct().ToList();
            // A page counts as done once it has a D21 row, and Store writes those rows only after the
            // batch's results are stored, so a rerun skips finished pages and parses the rest.
            var pls = rows.Except(pl, p => p.PageGuid, p => p).ToList();
            // Only Paa pages whose downloaded file still exists under RunSettings.TempRoot are parsed.
            var pageLists = pls.Where(p => p.FileCustomType == (int)FileKind.Paa && File.Exists(RunSettings.TempRoot + p.TempFilePath + p.TempFileName)).ToList();
            Obe.Report(report, Tw.Pm);
            // Holds every page URL being parsed; MergeBatch uses it to drop links, scripts and objects that
            // point at these pages, so pages are not stored again as resources.
            var dict = pageLists.ToDict(p => p.ObjectUrl, p => string.Empty);
            // Pages are parsed 500 at a time, and MergeBatch stores each batch before the next one starts.
            pageLists.ForBatch(500, (pLists, st, et) =>
            {
                var rs = pLists.Clone().Select(p => new KeyValue<D60, ParseResult> { Key = p }).ToList();
                int maxConcurrency = Gv.G ? 50 : 25;
                int spaceTime = 250;
                bool isDelay = spaceTime > 0;

                Action<KeyValue<D60, ParseResult>> action = item =>
                {
                    ParseResult parsed = PageReader.GetPageUrl(item.Key);
                    parsed.SheetLinks.ForEach(obj =>
                    {
                        // The parsed results stay in memory until the whole batch is saved, so the
                        // HtmlAgilityPack node and attribute references are dropped here to keep
                        // each page's parsed document from staying reachable.
                        obj.HtmlNode = null; obj.HtmlAttribute = null;
                    });
                    parsed.SheetLinks.RemoveAll(p => p.IsPreFile);
                    parsed.ScriptLinks.ForEach(obj =>
                    {
                        obj.HtmlNode = null;
                        obj.HtmlAttribute = null;
                    });
                    item.Value = parsed;
                };

                rs.RunTaskLimitedBatchProcessing(maxConcurrency, spaceTime, isDelay, action, items => MergeBatch(items, dict), new TaskMessage<KeyValue<D60, ParseResult>>
                {
                    Start = () => Obe.Report(report, string.Format(Tw.Li, st, pageLists.Count)),
                    Processed = (id, item, s, t) =>
                    {
                        // The offset st turns the in-batch counts into positions within the whole
                        // page list.
                        Obe.Report(report, string.Format(Tw.At, st + s, st + t, pageLists.Count, item.Key.ObjectUrl));
                    }
                });
            });
            // Runs after all batches, so it sees every link the batches stored.
            CollectStyleSheets(report, downloadOptions);
            var c10 = MapperHelper.Mapper<D60, D6>(pageLists);
            UrlDb.InsertBulk(c10);
        }

        internal static void CollectStyleSheets(Action<ProgressMessage> report, DownloadOptions downloadOptions)
        {
            Obe.Report(report, Tz.Hf);
            var r1 = UrlDb.GetList<D8>();
            // rn holds the same objects as r1, which is handed to ReadLinkedSheets as d1.SheetLinks. Updating rn
            // after ReadLinkedSheets saves whatever it changed on those objects.
            var rn = r1.Where(p => !p.IsDownload).ToList();

            Obe.Report(report, $"{Tz.Hf}..");

            var r9 = UrlDb.GetList<D9>();
            Obe.Report(report, $"{Tz.Hf}....");
            // Guids are captured before ReadLinkedSheets so that only rows it added are inserted below.
            var p1 = r1.Select(p => p.LinkGuid).ToList();
            var p9 = r9.Select(p => p.LinkUrlGuid).ToList();

            ParseResult d1 = new ParseResult() { SheetLinks = r1, Sheets = r9 };

            CssLinkParser.ReadLinkedSheets(ref d1, HttpReader.GetText, report, (items, type) =>
            {
                Downloader.Download(items, downloadOptions, report, type);
            }, downloadOptions);

            UrlDb.Updates(rn);

            var l1 = d1.SheetLinks.Except(p1, p => p.LinkGuid, p => p).ToList();
            UrlDb.InsertBulk(l1);
            UrlDb.InsertBulk(d1.BgImgLinks);
            UrlDb.InsertBulk(d1.FontLinks);
            // Of the new Sheets rows, only Ckb entries are inserted.
            var l9 = d1.Sheets.Except(p9, p => p.LinkUrlGuid, p => p).Where(p => p.FileCustomType == (int)FileKind.Ckb).ToList();
            UrlDb.InsertBulk(l9);
            UrlDb.InsertBulk(d1.BgImgs);
            UrlDb.InsertBulk(d1.Fonts);
        }

        private static void MergeBatch(List<KeyValue<D60, ParseResult>> rs, Dictionary<string, string> pages)
        {
            ParseResult c = new ParseResult();
            List<D21> vs = new List<D21>();
            foreach (var o in rs)
            {
                var r = o.Value;
                c.PageLinks.AddRange(r.PageLinks);
                c.Pages.AddRange(r.Pages);
                var a1 = r.SheetLinks.Where(p => p.LinkUrl != null && !pages.ContainsKey(p.LinkUrl)).ToList();
                c.SheetLinks.AddRange(a1);
                var a2 = r.ScriptLinks.Where(p => p.ScriptUrl != null && !pages.ContainsKey(p.ScriptUrl)).ToList();
                c.ScriptLinks.AddRange(a2);
                c.BgImgLinks.AddRange(r.BgImgLinks);
                c.FontLinks.AddRange(r.FontLinks);
                c.FlashLinks.AddRange(r.FlashLinks);
                c.FileLinks.AddRange(r.FileLinks);
                var a12 = r.Sheets.Where(p => p.ObjectUrl != null && !pages.ContainsKey(p.ObjectUrl)).ToList();
                c.Sheets.AddRange(a12);
                var a10 = r.Scripts.Where(p => p.ObjectUrl != null && !pages.ContainsKey(p.ObjectUrl)).ToList();
                c.Scripts.AddRange(a10);
                c.BgImgs.AddRange(r.BgImgs);
                c.Fonts.AddRange(r.Fonts);
                c.Flashes.AddRange(r.Flashes);
                c.Files.AddRange(r.Files);
                // PictureLinks and Pictures are kept only for depths that IsDepthAllowed allows.
                if (IsDepthAllowed(o.Key.Depth))
                {
                    c.PictureLinks.AddRange(r.PictureLinks);
                    c.Pictures.AddRange(r.Pictures);
                }
                vs.Add(new D21()
                {
                    _id = o.Key._id,
                    PageGuid = o.Key.PageGuid
                });
            }

            Store(c, vs);
        }

        private static void Store(ParseResult model, List<D21> page)
        {
            // In Fc mode only PictureLinks and Pictures are always stored; SheetLinks,
            // BgImgLinks, Sheets and BgImgs are stored only when ImagesTakeBgImgs is set.
            if (RunSettings.Mode == ProcessType.Fc)
            {
                if (RunSettings.ImagesTakeBgImgs)
                {
                    StoreSheetLinks(model.SheetLinks);
                    StoreBgImgLinks(model.BgImgLinks);
                }

                StorePictureLinks(model.PictureLinks);
            }

            else
            {
                StoreSheetLinks(model.SheetLinks);
                StoreScriptLinks(model.ScriptLinks);
                StoreBgImgLinks(model.BgImgLinks);
                StorePictureLinks(model.PictureLinks);
                StoreFontLinks(model.FontLinks);
                StoreFlashLinks(model.FlashLinks);
                StoreFileLinks(model.FileLinks);
            }

            if (RunSettings.Mode == ProcessType.Fc)
            {
                if (RunSettings.ImagesTakeBgImgs)
                {
                    UrlDb.InsertBulk(model.Sheets);
                    UrlDb.InsertBulk(model.BgImgs);
                }

                UrlDb.InsertBulk(model.Pictures);
            }
            else
            {
                UrlDb.InsertBulk(model.Sheets);
                UrlDb.InsertBulk(model.Scripts);
                UrlDb.InsertBulk(model.BgImgs);
                UrlDb.InsertBulk(model.Pictures);
                UrlDb.InsertBulk(model.Fonts);
                UrlDb.InsertBulk(model.Flashes);
            }

            // The page markers are written last, so a page is never marked done before its results
            // are stored.
            UrlDb.InsertBulk(page);
        }

        private static void StoreSheetLinks(List<D8> data)
        {
            var r = UrlDb.GetList<D8>();
            // Rows whose (href, url) pair is already stored are removed first. ToDict then keeps
            // one row per pair within the batch, so repeats across pages are not inserted twice.
            var l = data.Except(r, p => new Pair<string, string>(p.LinkHref, p.LinkUrl), p => new Pair<string, string>(p.LinkHref, p.LinkUrl)).ToDict(p => new Pair<string, string>(p.LinkHref, p.LinkUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(l);
        }

        private static void StoreScriptLinks(List<D10> data)
        {
            var r = UrlDb.GetList<D10>();
            var l = data.Except(r, p => new Pair<string, string>(p.ScriptHref, p.ScriptUrl), p => new Pair<string, string>(p.ScriptHref, p.ScriptUrl)).ToDict(p => new Pair<string, string>(p.ScriptHref, p.ScriptUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(l);
        }

        private static void StoreBgImgLinks(List<D12> data)
        {
            var r = UrlDb.GetList<D12>();
            var l = data.Except(r, p => new Pair<string, string>(p.BgImgHref, p.BgImgUrl), p => new Pair<string, string>(p.BgImgHref, p.BgImgUrl)).ToDict(p => new Pair<string, string>(p.BgImgHref, p.BgImgUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(l);
        }

        private static void StorePictureLinks(List<D16> data)
        {
            var r = UrlDb.GetList<D16>();
            var l = data.Except(r, p => new Pair<string, string>(p.PictureHref, p.PictureUrl), p => new Pair<string, string>(p.PictureHref, p.PictureUrl)).ToDict(p => new Pair<string, string>(p.PictureHref, p.PictureUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(l);
        }

        private static void StoreFontLinks(List<D18> data)
        {
            var r = UrlDb.GetList<D18>();
            var l = data.Except(r, p => new Pair<string, string>(p.FontHref, p.FontUrl), p => new Pair<string, string>(p.FontHref, p.FontUrl)).ToDict(p => new Pair<string, string>(p.FontHref, p.FontUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(l);
        }

        private static void StoreFlashLinks(List<D14> data)
        {
            var r = UrlDb.GetList<D14>();
            var l = data.Except(r, p => new Pair<string, string>(p.FlashHref, p.FlashUrl), p => new Pair<string, string>(p.FlashHref, p.FlashUrl)).ToDict(p => new Pair<string, string>(p.FlashHref, p.FlashUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(l);
        }

        private static void StoreFileLinks(List<D20A> data)
        {
            var r = UrlDb.GetList<D20A>();
            var l = data.Except(r, p => new Pair<string, string>(p.FileHref, p.FileUrl), p => new Pair<string, string>(p.FileHref, p.FileUrl)).ToDict(p => new Pair<string, string>(p.FileHref, p.FileUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(l);
        }

        /// <summary>
        /// A null or true Gv.A23 allows every depth. Otherwise J1 decides: 0 allows all depths, 1
        /// all but depth 1, 2 only depth 1, and 3 or any other value none.
        /// </summary>
        private static bool IsDepthAllowed(int depth)
        {
            bool bl = false;
            if (null == Gv.A23)
            {
                bl = true;
            }
            else if (Gv.A23.Value)
            {
                bl = true;
            }
            else
            {
                switch (AppState.CurrentInput.J1)
                {
                    case 0: bl = true; break;
                    case 1:
                        {
                            bl = depth != 1;
                            break;
                        }
                    case 2:
                        {
                            bl = depth == 1;
                            break;
                        }
                    case 3:
                        {
                            bl = false; break;
                        }
                }
            }

            return bl;
        }
    }
}
