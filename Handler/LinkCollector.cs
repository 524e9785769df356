/*
 * Gathers resource links from downloaded pages into the URL store. Collect returns at once in Gf
 * and YanMan modes. Otherwise it reads the download rows, runs ParsePages unless the mode is Gm,
 * and then inserts the file rows the URL store does not yet hold. ParsePages parses saved pages on
 * parallel tasks, 500 pages per batch. MergeBatch combines each batch, and Store writes it through
 * the Store*Links helpers, which skip pairs already stored. After all batches, CollectStyleSheets
 * follows the stylesheet links and the parsed pages are recorded.
 */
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

        /// <summary>
        /// Every read and insert of link rows, resource rows and parse markers in this class goes
        /// through this one shared instance; DownloadDb is only read for the D60 download rows.
        /// </summary>
        private static readonly UrlDa UrlDb = new UrlDa();

        internal static void Collect(DownloadOptions downloadOptions, Action<ProgressMessage> report)
        {
            if (RunSettings.Mode == ProcessType.Gf) return;
            if (RunSettings.Mode == ProcessType.YanMan) return;
            var rows = DownloadDb.GetList<D60>();
            // ParsePages runs before the file query below because StoreFileLinks writes D20A rows,
            // which that query reads. In Gm mode no parsing happens, and only the download rows
            // feed the file list.
            if (RunSettings.Mode != ProcessType.Gm)
            {
                Obe.Report(report, Bp.Ia);
                ParsePages(rows, report, downloadOptions);
            }
            // Sc rows always become file rows, and Sp rows join them when FileListTakesPictures is
            // set or the mode is Gm. ToDict on ObjectUrl keeps one row per URL, with a null URL
            // keyed as an empty string. IsDown records whether the file already sits at
            // DownloadRoot plus its temp path and name.
            var files = rows.Where(p =>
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

            // Adds file URLs that have no entry in files as bare rows with no content type; the left
            // join keeps only the unmatched ones.
            var listed = UrlDb.GetList<D20A>().ToDict(p => p.FileUrl ?? "", p => p).Select(p => p.Value).ToList()
                .LeftJoin(files, m => m.FileUrl, m => m.ObjectUrl, (p, q) => new { p, q }).Where(m => m.q == null)
                .Select(m => new D20
                {
                    FileUrlGuid = Guid.NewGuid(),
                    ObjectUrl = m.p.FileUrl,
                    ContentType = null,
                    FileExtensionName = null
                }).ToList();
            files.AddRange(listed);
            // With no rows, the stored D20 list is not read and nothing is inserted.
            if (files.Count > 0)
            {
                var stored = UrlDb.GetList<D20>();
                // When FileMatchOptions.Comparer equals MatchOptions.IgnoreCase, URLs already stored are matched without regard to
                // case.
                var newFiles = FileMatchOptions.Comparer == MatchOptions.IgnoreCase
                    ? files.Except(stored, p => p.ObjectUrl?.ToLower(), p => p.ObjectUrl?.ToLower()).ToList()
                    : files.Except(stored, p => p.ObjectUrl, p => p.ObjectUrl).ToList();
                // Only URLs absent from the stored D20 rows are inserted, so running Collect again
                // adds no second row for a URL already there.
                UrlDb.InsertBulk(newFiles);
            }
        }

        private static void ParsePages(List<D60> rows, Action<ProgressMessage> report, DownloadOptions downloadOptions)
        {
            // With no temp folder, neither parsing, CollectStyleSheets nor the page insert at the
            // end runs.
            if (!TempFolder.Exists()) return;
            Obe.Report(report, Tw.Ak);
            var parsedGuids = UrlDb.GetList<D21>().Select(p => p.PageGuid).Distinct().ToList();
            // A page counts as done once it has a D21 row, and Store writes those rows only after the
            // batch's results are stored, so a rerun skips finished pages and parses the rest.
            var unparsed = rows.Except(parsedGuids, p => p.PageGuid, p => p).ToList();
            // Only Paa pages whose downloaded file still exists under RunSettings.TempRoot are parsed.
            var pageLists = unparsed.Where(p => p.FileCustomType == (int)FileKind.Paa && File.Exists(RunSettings.TempRoot + p.TempFilePath + p.TempFileName)).ToList();
            Obe.Report(report, Tw.Pm);
            // Holds every page URL being parsed; MergeBatch uses it to drop links, scripts and objects that
            // point at these pages, so pages are not stored again as resources.
            var pageUrls = pageLists.ToDict(p => p.ObjectUrl, p => string.Empty);
            // Pages are parsed 500 at a time, and MergeBatch stores each batch before the next one starts.
            pageLists.ForBatch(500, (batchPages, start, end) =>
            {
                // Each page becomes the Key of a pair whose Value starts empty; the task action
                // below fills it with that page's parse result.
                var batch = batchPages.Clone().Select(p => new KeyValue<D60, ParseResult> { Key = p }).ToList();
                // Up to 50 pages are parsed at once when Gv.G is set, otherwise 25. spaceTime is
                // fixed at 250, so isDelay is always true.
                int maxConcurrency = Gv.G ? 50 : 25;
                int spaceTime = 250;
                bool isDelay = spaceTime > 0;

                // Each task parses one saved page, then clears HtmlNode and HtmlAttribute on its
                // sheet and script links, so those link objects keep no references into the parsed
                // document. Sheet links flagged IsPreFile are removed.
                Action<KeyValue<D60, ParseResult>> action = item =>
                {
                    ParseResult parsed = PageReader.GetPageUrl(item.Key);
                    parsed.SheetLinks.ForEach(obj =>
                    {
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

                batch.RunTaskLimitedBatchProcessing(maxConcurrency, spaceTime, isDelay, action, items => MergeBatch(items, pageUrls), new TaskMessage<KeyValue<D60, ParseResult>>
                {
                    Start = () => Obe.Report(report, string.Format(Tw.Li, start, pageLists.Count)),
                    Processed = (id, item, s, t) =>
                    {
                        // The task counters are offset by the batch start, so the numbers run
                        // across batches. For example, s = 3 in the batch starting at 500 is
                        // reported as 503 of pageLists.Count.
                        Obe.Report(report, string.Format(Tw.At, start + s, start + t, pageLists.Count, item.Key.ObjectUrl));
                    }
                });
            });
            // Runs once, after every batch has been merged and stored, so it reads all the sheet
            // links and sheets the batches wrote.
            CollectStyleSheets(report, downloadOptions);
            // The pages picked for this run are mapped from D60 to D6 rows and inserted last,
            // after the stylesheet pass.
            var pages = MapperHelper.Mapper<D60, D6>(pageLists);
            UrlDb.InsertBulk(pages);
        }

        internal static void CollectStyleSheets(Action<ProgressMessage> report, DownloadOptions downloadOptions)
        {
            Obe.Report(report, Tz.Hf);
            // All stored sheet links are read, downloaded or not, and passed in together with all
            // stored sheets, so ReadLinkedSheets works against every existing row.
            var links = UrlDb.GetList<D8>();
            // unread holds the same objects as links, which is handed to ReadLinkedSheets as
            // result.SheetLinks. Updating unread after ReadLinkedSheets saves whatever it changed
            // on those objects.
            var unread = links.Where(p => !p.IsDownload).ToList();

            Obe.Report(report, $"{Tz.Hf}..");

            var sheets = UrlDb.GetList<D9>();
            Obe.Report(report, $"{Tz.Hf}....");
            // Guids are captured before ReadLinkedSheets so that only rows it added are inserted below.
            var linkGuids = links.Select(p => p.LinkGuid).ToList();
            var sheetGuids = sheets.Select(p => p.LinkUrlGuid).ToList();

            // result is passed by ref with only SheetLinks and Sheets set. The lists read back
            // below come from it after the call. The callback hands each group of items to
            // Downloader.Download with the same options and the type it was given.
            ParseResult result = new ParseResult() { SheetLinks = links, Sheets = sheets };

            CssLinkParser.ReadLinkedSheets(ref result, HttpReader.GetText, report, (items, type) =>
            {
                Downloader.Download(items, downloadOptions, report, type);
            }, downloadOptions);

            UrlDb.Updates(unread);

            // A sheet link counts as new when its LinkGuid was not among the guids captured before
            // the call.
            var newLinks = result.SheetLinks.Except(linkGuids, p => p.LinkGuid, p => p).ToList();
            UrlDb.InsertBulk(newLinks);
            // BgImgLinks, FontLinks, BgImgs and Fonts are inserted without any guid or stored-row
            // check.
            UrlDb.InsertBulk(result.BgImgLinks);
            UrlDb.InsertBulk(result.FontLinks);
            // Of the new Sheets rows, only Ckb entries are inserted.
            var imports = result.Sheets.Except(sheetGuids, p => p.LinkUrlGuid, p => p).Where(p => p.FileCustomType == (int)FileKind.Ckb).ToList();
            UrlDb.InsertBulk(imports);
            UrlDb.InsertBulk(result.BgImgs);
            UrlDb.InsertBulk(result.Fonts);
        }

        /// <summary>
        /// Combines one batch of parse results into a single ParseResult. Sheet and script links
        /// and objects whose URL is null or names a page being parsed are dropped. One D21 marker
        /// is added per page, and both the merged result and the markers go to Store.
        /// </summary>
        private static void MergeBatch(List<KeyValue<D60, ParseResult>> batch, Dictionary<string, string> pages)
        {
            ParseResult merged = new ParseResult();
            List<D21> parsedPages = new List<D21>();
            foreach (var item in batch)
            {
                var parsed = item.Value;
                merged.PageLinks.AddRange(parsed.PageLinks);
                merged.Pages.AddRange(parsed.Pages);
                // For example, if page B yields a sheet link whose LinkUrl is the URL of page A,
                // and A is parsed in this run, that link is left out.
                var sheetLinks = parsed.SheetLinks.Where(p => p.LinkUrl != null && !pages.ContainsKey(p.LinkUrl)).ToList();
                merged.SheetLinks.AddRange(sheetLinks);
                var scriptLinks = parsed.ScriptLinks.Where(p => p.ScriptUrl != null && !pages.ContainsKey(p.ScriptUrl)).ToList();
                merged.ScriptLinks.AddRange(scriptLinks);
                merged.BgImgLinks.AddRange(parsed.BgImgLinks);
                merged.FontLinks.AddRange(parsed.FontLinks);
                merged.FlashLinks.AddRange(parsed.FlashLinks);
                merged.FileLinks.AddRange(parsed.FileLinks);
                var sheets = parsed.Sheets.Where(p => p.ObjectUrl != null && !pages.ContainsKey(p.ObjectUrl)).ToList();
                merged.Sheets.AddRange(sheets);
                var scripts = parsed.Scripts.Where(p => p.ObjectUrl != null && !pages.ContainsKey(p.ObjectUrl)).ToList();
                merged.Scripts.AddRange(scripts);
                merged.BgImgs.AddRange(parsed.BgImgs);
                merged.Fonts.AddRange(parsed.Fonts);
                merged.Flashes.AddRange(parsed.Flashes);
                merged.Files.AddRange(parsed.Files);
                // PictureLinks and Pictures are kept only for depths that IsDepthAllowed allows.
                if (IsDepthAllowed(item.Key.Depth))
                {
                    merged.PictureLinks.AddRange(parsed.PictureLinks);
                    merged.Pictures.AddRange(parsed.Pictures);
                }
                // _id and PageGuid are copied from the download row; a later ParsePages run
                // compares on PageGuid to skip this page.
                parsedPages.Add(new D21()
                {
                    _id = item.Key._id,
                    PageGuid = item.Key.PageGuid
                });
            }

            Store(merged, parsedPages);
        }

        private static void Store(ParseResult model, List<D21> parsedPages)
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
                // Outside Fc mode every link kind is stored, each through its helper, so pairs
                // already in the store are skipped.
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
                // Object rows, unlike link rows, are inserted without a check against rows already
                // stored.
                UrlDb.InsertBulk(model.Sheets);
                UrlDb.InsertBulk(model.Scripts);
                UrlDb.InsertBulk(model.BgImgs);
                UrlDb.InsertBulk(model.Pictures);
                UrlDb.InsertBulk(model.Fonts);
                UrlDb.InsertBulk(model.Flashes);
            }

            // Markers go in last, so if an earlier insert throws, this batch's pages get no D21
            // row and are parsed again on the next run.
            UrlDb.InsertBulk(parsedPages);
        }

        /// <summary>
        /// Inserts only the sheet links whose (LinkHref, LinkUrl) pair is not already stored;
        /// ToDict on the same pair keeps one entry per pair within data. For example, three links
        /// sharing one pair, none of them stored, give one insert, and they give none if that pair
        /// is already stored.
        /// </summary>
        private static void StoreSheetLinks(List<D8> data)
        {
            var stored = UrlDb.GetList<D8>();
            var fresh = data.Except(stored, p => new Pair<string, string>(p.LinkHref, p.LinkUrl), p => new Pair<string, string>(p.LinkHref, p.LinkUrl)).ToDict(p => new Pair<string, string>(p.LinkHref, p.LinkUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(fresh);
        }

        /// <summary>
        /// Same pair rule as StoreSheetLinks, applied to (ScriptHref, ScriptUrl).
        /// </summary>
        private static void StoreScriptLinks(List<D10> data)
        {
            var stored = UrlDb.GetList<D10>();
            var fresh = data.Except(stored, p => new Pair<string, string>(p.ScriptHref, p.ScriptUrl), p => new Pair<string, string>(p.ScriptHref, p.ScriptUrl)).ToDict(p => new Pair<string, string>(p.ScriptHref, p.ScriptUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(fresh);
        }

        /// <summary>
        /// Same pair rule as StoreSheetLinks, applied to (BgImgHref, BgImgUrl).
        /// </summary>
        private static void StoreBgImgLinks(List<D12> data)
        {
            var stored = UrlDb.GetList<D12>();
            var fresh = data.Except(stored, p => new Pair<string, string>(p.BgImgHref, p.BgImgUrl), p => new Pair<string, string>(p.BgImgHref, p.BgImgUrl)).ToDict(p => new Pair<string, string>(p.BgImgHref, p.BgImgUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(fresh);
        }

        /// <summary>
        /// Same pair rule as StoreSheetLinks, applied to (PictureHref, PictureUrl).
        /// </summary>
        private static void StorePictureLinks(List<D16> data)
        {
            var stored = UrlDb.GetList<D16>();
            var fresh = data.Except(stored, p => new Pair<string, string>(p.PictureHref, p.PictureUrl), p => new Pair<string, string>(p.PictureHref, p.PictureUrl)).ToDict(p => new Pair<string, string>(p.PictureHref, p.PictureUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(fresh);
        }

        /// <summary>
        /// Same pair rule as StoreSheetLinks, applied to (FontHref, FontUrl).
        /// </summary>
        private static void StoreFontLinks(List<D18> data)
        {
            var stored = UrlDb.GetList<D18>();
            var fresh = data.Except(stored, p => new Pair<string, string>(p.FontHref, p.FontUrl), p => new Pair<string, string>(p.FontHref, p.FontUrl)).ToDict(p => new Pair<string, string>(p.FontHref, p.FontUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(fresh);
        }

        /// <summary>
        /// Same pair rule as StoreSheetLinks, applied to (FlashHref, FlashUrl).
        /// </summary>
        private static void StoreFlashLinks(List<D14> data)
        {
            var stored = UrlDb.GetList<D14>();
            var fresh = data.Except(stored, p => new Pair<string, string>(p.FlashHref, p.FlashUrl), p => new Pair<string, string>(p.FlashHref, p.FlashUrl)).ToDict(p => new Pair<string, string>(p.FlashHref, p.FlashUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(fresh);
        }

        /// <summary>
        /// Same pair rule as StoreSheetLinks, applied to (FileHref, FileUrl).
        /// </summary>
        private static void StoreFileLinks(List<D20A> data)
        {
            var stored = UrlDb.GetList<D20A>();
            var fresh = data.Except(stored, p => new Pair<string, string>(p.FileHref, p.FileUrl), p => new Pair<string, string>(p.FileHref, p.FileUrl)).ToDict(p => new Pair<string, string>(p.FileHref, p.FileUrl), p => p).Select(p => p.Value).ToList();
            UrlDb.InsertBulk(fresh);
        }

        /// <summary>
        /// Returns true whenever Gv.A23 is null or true. Otherwise J1 of AppState.CurrentInput
        /// decides: 0 allows every depth, 1 every depth but 1, 2 only depth 1, and 3 or any other
        /// value none. For example, J1 = 1 gives false for depth 1 and true for depth 2.
        /// </summary>
        private static bool IsDepthAllowed(int depth)
        {
            bool allowed = false;
            if (null == Gv.A23)
            {
                allowed = true;
            }
            else if (Gv.A23.Value)
            {
                allowed = true;
            }
            else
            {
                switch (AppState.CurrentInput.J1)
                {
                    case 0: allowed = true; break;
                    case 1:
                        {
                            allowed = depth != 1;
                            break;
                        }
                    case 2:
                        {
                            allowed = depth == 1;
                            break;
                        }
                    case 3:
                        {
                            allowed = false; break;
                        }
                }
            }

            return allowed;
        }
    }
}
