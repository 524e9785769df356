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
    internal class Elh
    {
        private static readonly DtDa Da = new DtDa();

        private static readonly DuDa DaUrl = new DuDa();

        internal static void A(Dym dym, Action<D22> report)
        {
            // Nothing is collected in Gf or YanMan mode.
            if (E.G9 == ProcessType.Gf) return;
            if (E.G9 == ProcessType.YanMan) return;
            var rows = Da.GetList<D60>();
            // Gm mode skips page parsing and only builds the file list.
            if (E.G9 != ProcessType.Gm)
            {
                Obe.Msg(report, Bp.Ia);
                B(rows, report, dym);
            }
            var l = rows.Where(p =>
            {
                if (p.FileCustomType == (int)Vl.Sc) return true;
                if (E.G8 && p.FileCustomType == (int)Vl.Sp) return true;
                if (E.G9 == ProcessType.Gm && p.FileCustomType == (int)Vl.Sp) return true;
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
                IsDown = File.Exists(E.D6 + m.Value.TempFilePath + m.Value.TempFileName)
            }).ToList();

            // Adds file URLs that have no entry in l as bare rows with no content type; the left
            // join keeps only the unmatched ones.
            var r = DaUrl.GetList<D20A>().ToDict(p => p.FileUrl ?? "", p => p).Select(p => p.Value).ToList()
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
                var d = DaUrl.GetList<D20>();
                // When ScFile equals Co.Sc, URLs already stored are matched without regard to
                // case.
                var ct = Scof.ScFile == MatchOptions.Sc
                    ? l.Except(d, p => p.ObjectUrl?.ToLower(), p => p.ObjectUrl?.ToLower()).ToList()
                    : l.Except(d, p => p.ObjectUrl, p => p.ObjectUrl).ToList();
                DaUrl.InsertBulk(ct);
            }
        }

        private static void B(List<D60> rows, Action<D22> report, Dym dym)
        {
            if (!Cms.Cdi()) return;
            Obe.Msg(report, Tw.Ak);
            var pl = DaUrl.GetList<D21>().Select(p => p.PageGuid).Distinct().ToList();
            // A page counts as done once it has a D21 row, and D writes those rows only after the
            // batch's results are stored, so a rerun skips finished pages and parses the rest.
            var pls = rows.Except(pl, p => p.PageGuid, p => p).ToList();
            // Only Paa pages whose downloaded file still exists under E.D5 are parsed.
            var pageLists = pls.Where(p => p.FileCustomType == (int)Vl.Paa && File.Exists(E.D5 + p.TempFilePath + p.TempFileName)).ToList();
            Obe.Msg(report, Tw.Pm);
            // Holds every page URL being parsed; C uses it to drop links, scripts and objects that
            // point at these pages, so pages are not stored again as resources.
            var dict = pageLists.ToDict(p => p.ObjectUrl, p => string.Empty);
            // Pages are parsed 500 at a time, and C stores each batch before the next one starts.
            pageLists.ForBatch(500, (pLists, st, et) =>
            {
                var rs = pLists.Clone().Select(p => new KeyValue<D60, D1> { Key = p }).ToList();
                int maxConcurrency = Gv.G ? 50 : 25;
                int spaceTime = 250;
                bool isDelay = spaceTime > 0;

                Action<KeyValue<D60, D1>> action = item =>
                {
                    D1 hl = Phhr.GetPageUrl(item.Key);
                    hl.A1.ForEach(obj =>
                    {
                        // The parsed results stay in memory until the whole batch is saved, so the
                        // HtmlAgilityPack node and attribute references are dropped here to keep
                        // each page's parsed document from staying reachable.
                        obj.HtmlNode = null; obj.HtmlAttribute = null;
                    });
                    hl.A1.RemoveAll(p => p.IsPreFile);
                    hl.A2.ForEach(obj =>
                    {
                        obj.HtmlNode = null;
                        obj.HtmlAttribute = null;
                    });
                    item.Value = hl;
                };

                rs.RunTaskLimitedBatchProcessing(maxConcurrency, spaceTime, isDelay, action, items => C(items, dict), new TaskMessage<KeyValue<D60, D1>>
                {
                    Start = () => Obe.Msg(report, string.Format(Tw.Li, st, pageLists.Count)),
                    Processed = (id, item, s, t) =>
                    {
                        // The offset st turns the in-batch counts into positions within the whole
                        // page list.
                        Obe.Msg(report, string.Format(Tw.At, st + s, st + t, pageLists.Count, item.Key.ObjectUrl));
                    }
                });
            });
            // Runs after all batches, so it sees every link the batches stored.
            Grl(report, dym);
            var c10 = MapperHelper.Mapper<D60, D6>(pageLists);
            DaUrl.InsertBulk(c10);
        }

        internal static void Grl(Action<D22> report, Dym dym)
        {
            Obe.Msg(report, Tz.Hf);
            var r1 = DaUrl.GetList<D8>();
            // rn holds the same objects as r1, which is handed to Gcl as d1.A1. Updating rn after
            // Gcl saves whatever Gcl changed on those objects.
            var rn = r1.Where(p => !p.IsDownload).ToList();

            Obe.Msg(report, $"{Tz.Hf}..");

            var r9 = DaUrl.GetList<D9>();
            Obe.Msg(report, $"{Tz.Hf}....");
            // Guids are captured before Gcl so that only rows Gcl added are inserted below.
            var p1 = r1.Select(p => p.LinkGuid).ToList();
            var p9 = r9.Select(p => p.LinkUrlGuid).ToList();

            D1 d1 = new D1() { A1 = r1, A9 = r9 };

            Cdhd.Gcl(ref d1, Hsv.Grc, report, (items, type) =>
            {
                Cuh.A(items, dym, report, type);
            }, dym);

            DaUrl.Updates(rn);

            var l1 = d1.A1.Except(p1, p => p.LinkGuid, p => p).ToList();
            DaUrl.InsertBulk(l1);
            DaUrl.InsertBulk(d1.A3);
            DaUrl.InsertBulk(d1.A5);
            // Of the new A9 rows, only Ckb entries are inserted.
            var l9 = d1.A9.Except(p9, p => p.LinkUrlGuid, p => p).Where(p => p.FileCustomType == (int)Vl.Ckb).ToList();
            DaUrl.InsertBulk(l9);
            DaUrl.InsertBulk(d1.A12);
            DaUrl.InsertBulk(d1.A13);
        }

        private static void C(List<KeyValue<D60, D1>> rs, Dictionary<string, string> pages)
        {
            D1 c = new D1();
            List<D21> vs = new List<D21>();
            foreach (var o in rs)
            {
                var r = o.Value;
                c.A7.AddRange(r.A7);
                c.A8.AddRange(r.A8);
                var a1 = r.A1.Where(p => p.LinkUrl != null && !pages.ContainsKey(p.LinkUrl)).ToList();
                c.A1.AddRange(a1);
                var a2 = r.A2.Where(p => p.ScriptUrl != null && !pages.ContainsKey(p.ScriptUrl)).ToList();
                c.A2.AddRange(a2);
                c.A3.AddRange(r.A3);
                c.A5.AddRange(r.A5);
                c.A6.AddRange(r.A6);
                c.A16.AddRange(r.A16);
                var a12 = r.A9.Where(p => p.ObjectUrl != null && !pages.ContainsKey(p.ObjectUrl)).ToList();
                c.A9.AddRange(a12);
                var a10 = r.A10.Where(p => p.ObjectUrl != null && !pages.ContainsKey(p.ObjectUrl)).ToList();
                c.A10.AddRange(a10);
                c.A12.AddRange(r.A12);
                c.A13.AddRange(r.A13);
                c.A14.AddRange(r.A14);
                c.A15.AddRange(r.A15);
                // A4 and A11 results are kept only for depths that Dlp allows.
                if (Dlp(o.Key.Depth))
                {
                    c.A4.AddRange(r.A4);
                    c.A11.AddRange(r.A11);
                }
                vs.Add(new D21()
                {
                    _id = o.Key._id,
                    PageGuid = o.Key.PageGuid
                });
            }

            D(c, vs);
        }

        private static void D(D1 model, List<D21> page)
        {
            // In YaoDai mode only pictures and A11 rows are always stored; links, background
            // images, A9 and A12 are stored only when G17 is set.
            if (E.G9 == ProcessType.Fc)
            {
                if (E.G17)
                {
                    Aa1(model.A1);
                    Aa3(model.A3);
                }

                Aa4(model.A4);
            }

            else
            {
                Aa1(model.A1);
                Aa2(model.A2);
                Aa3(model.A3);
                Aa4(model.A4);
                Aa5(model.A5);
                Aa6(model.A6);
                Aa16(model.A16);
            }

            if (E.G9 == ProcessType.Fc)
            {
                if (E.G17)
                {
                    DaUrl.InsertBulk(model.A9);
                    DaUrl.InsertBulk(model.A12);
                }

                DaUrl.InsertBulk(model.A11);
            }
            else
            {
                DaUrl.InsertBulk(model.A9);
                DaUrl.InsertBulk(model.A10);
                DaUrl.InsertBulk(model.A12);
                DaUrl.InsertBulk(model.A11);
                DaUrl.InsertBulk(model.A13);
                DaUrl.InsertBulk(model.A14);
            }

            // The page markers are written last, so a page is never marked done before its results
            // are stored.
            DaUrl.InsertBulk(page);
        }

        private static void Aa1(List<D8> data)
        {
            var r = DaUrl.GetList<D8>();
            // Rows whose (href, url) pair is already stored are removed first. ToDict then keeps
            // one row per pair within the batch, so repeats across pages are not inserted twice.
            var l = data.Except(r, p => new w<string, string>(p.LinkHref, p.LinkUrl), p => new w<string, string>(p.LinkHref, p.LinkUrl)).ToDict(p => new w<string, string>(p.LinkHref, p.LinkUrl), p => p).Select(p => p.Value).ToList();
            DaUrl.InsertBulk(l);
        }

        private static void Aa2(List<D10> data)
        {
            var r = DaUrl.GetList<D10>();
            var l = data.Except(r, p => new w<string, string>(p.ScriptHref, p.ScriptUrl), p => new w<string, string>(p.ScriptHref, p.ScriptUrl)).ToDict(p => new w<string, string>(p.ScriptHref, p.ScriptUrl), p => p).Select(p => p.Value).ToList();
            DaUrl.InsertBulk(l);
        }

        private static void Aa3(List<D12> data)
        {
            var r = DaUrl.GetList<D12>();
            var l = data.Except(r, p => new w<string, string>(p.BgImgHref, p.BgImgUrl), p => new w<string, string>(p.BgImgHref, p.BgImgUrl)).ToDict(p => new w<string, string>(p.BgImgHref, p.BgImgUrl), p => p).Select(p => p.Value).ToList();
            DaUrl.InsertBulk(l);
        }

        private static void Aa4(List<D16> data)
        {
            var r = DaUrl.GetList<D16>();
            var l = data.Except(r, p => new w<string, string>(p.PictureHref, p.PictureUrl), p => new w<string, string>(p.PictureHref, p.PictureUrl)).ToDict(p => new w<string, string>(p.PictureHref, p.PictureUrl), p => p).Select(p => p.Value).ToList();
            DaUrl.InsertBulk(l);
        }

        private static void Aa5(List<D18> data)
        {
            var r = DaUrl.GetList<D18>();
            var l = data.Except(r, p => new w<string, string>(p.FontHref, p.FontUrl), p => new w<string, string>(p.FontHref, p.FontUrl)).ToDict(p => new w<string, string>(p.FontHref, p.FontUrl), p => p).Select(p => p.Value).ToList();
            DaUrl.InsertBulk(l);
        }

        private static void Aa6(List<D14> data)
        {
            var r = DaUrl.GetList<D14>();
            var l = data.Except(r, p => new w<string, string>(p.FlashHref, p.FlashUrl), p => new w<string, string>(p.FlashHref, p.FlashUrl)).ToDict(p => new w<string, string>(p.FlashHref, p.FlashUrl), p => p).Select(p => p.Value).ToList();
            DaUrl.InsertBulk(l);
        }

        private static void Aa16(List<D20A> data)
        {
            var r = DaUrl.GetList<D20A>();
            var l = data.Except(r, p => new w<string, string>(p.FileHref, p.FileUrl), p => new w<string, string>(p.FileHref, p.FileUrl)).ToDict(p => new w<string, string>(p.FileHref, p.FileUrl), p => p).Select(p => p.Value).ToList();
            DaUrl.InsertBulk(l);
        }

        /// <summary>
        /// A null or true Gv.A23 allows every depth. Otherwise J1 decides: 0 allows all depths, 1
        /// all but depth 1, 2 only depth 1, and 3 or any other value none.
        /// </summary>
        private static bool Dlp(int depth)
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
