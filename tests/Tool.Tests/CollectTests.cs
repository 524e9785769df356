/*
 * Exercises LinkCollector and Downloader against a local TestSite: pages are either downloaded or
 * written straight into a run folder, stored through DownloadDa, collected, then checked through
 * UrlDa rows and temp files. The cases cover what one collection stores and that a second run adds
 * nothing, which kinds each ProcessType collects, the pictures expected for each J1 value by page
 * depth, and how downloads name files and record failures. Settings such as RunSettings.Mode are
 * static and stay set after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tool.Common;
using Tool.DataAccess;
using Tool.Handler;
using Tool.Models;
using Tool.Service;
using Xunit;

namespace Tool.Tests
{
    public class CollectTests
    {
        /// <summary>
        /// PIC is replaced per page, so pages share one stylesheet, script and background but can
        /// point at different pictures.
        /// </summary>
        private const string Page = @"<html><head><link rel=""stylesheet"" href=""s.css""><script src=""s.js""></script>
<style>.a{background:url(bg.png)}</style></head><body><img src=""PIC""></body></html>";

        private static D60 Row(string url, int depth, FileKind type)
        {
            var guid = Guid.NewGuid();
            return new D60 { Guid = guid, PageGuid = guid, ObjectUrl = url, Depth = depth, FileCustomType = (int)type };
        }

        private static UrlDa Collect(TestSite site, string run, params (int depth, FileKind type, string picture)[] pages)
        {
            // Each run gets its own temp folder name, so files from earlier runs in the same test
            // are not overwritten.
            AppState.TempSaveDir = run;
            Directory.CreateDirectory(site.Root + run);
            // Page i is written straight to disk as p{i}.html without downloading; its tuple sets
            // depth, kind and picture.
            var rows = pages.Select((p, i) =>
            {
                var row = Row($"{site.Url}p{i}.html", p.depth, p.type);
                row.TempFilePath = run + "/";
                row.TempFileName = $"p{i}.html";
                File.WriteAllText(site.Root + row.TempFilePath + row.TempFileName, Page.Replace("PIC", p.picture));
                return row;
            }).ToList();
            new DownloadDa().InsertBulk(rows);
            LinkCollector.Collect(new DownloadOptions(), null);
            return new UrlDa();
        }

        [Fact]
        public void CollectStoresReferencesObjectsAndStyleSheetContentsOnce()
        {
            using var site = new TestSite(new Dictionary<string, string>
            {
                ["index.html"] = @"<html><head><link rel=""stylesheet"" href=""css/site.css""><script src=""js/app.js""></script>
<style>.a{background:url(img/inline.png)}</style></head><body><a href=""about.html"">About</a><img src=""img/pic.png""></body></html>",
                ["about.html"] = @"<html><head><link rel=""stylesheet"" href=""css/site.css""></head><body><img src=""img/pic.png""></body></html>",
                ["css/site.css"] = @"@import ""more.css""; body{background:url(../img/bg.png)} @font-face{font-family:f;src:url(../fonts/f.woff)}",
                ["css/more.css"] = "p{background:url(../img/more.png)}",
                ["img/bg.png"] = "png",
                ["img/more.png"] = "png",
                ["fonts/f.woff"] = "woff",
            });
            // Unlike the helper above, these pages are really downloaded from the site before
            // being stored.
            var rows = new[] { "index.html", "about.html" }.Select(p => Row(site.Url + p, 1, FileKind.Paa)).ToList();
            Downloader.Download(rows, new DownloadOptions(), null, ObjectType.Page);
            new DownloadDa().InsertBulk(rows);

            LinkCollector.Collect(new DownloadOptions(), null);

            var db = new UrlDa();
            // Both pages are stored; both reference css/site.css and img/pic.png, yet each of
            // those gives one reference row, and only index.html has the script.
            Assert.Equal(2, db.GetList<D6>().Count);
            Assert.Equal(2, db.GetList<D21>().Count);
            Assert.Single(db.GetList<D10>());
            Assert.Single(db.GetList<D16>());
            // Three backgrounds: bg.png from site.css, inline.png from the style tag and more.png
            // from the imported more.css.
            Assert.Equal(new[] { "bg.png", "inline.png", "more.png" }, db.GetList<D12>().Select(p => Path.GetFileName(p.BgImgUrl)).OrderBy(p => p));
            Assert.Single(db.GetList<D18>());
            var links = db.GetList<D8>();
            // The @import is recorded with its raw href "more.css" beside the page's
            // "css/site.css".
            Assert.Equal(new[] { "css/site.css", "more.css" }, links.Select(p => p.LinkHref).OrderBy(p => p));
            Assert.All(links, p => Assert.True(p.IsDownload));
            // The imported sheet is the single D9 row of kind Ckb, and its content was downloaded
            // too.
            var import = Assert.Single(db.GetList<D9>(), p => p.FileCustomType == (int)FileKind.Ckb);
            Assert.True(File.Exists(RunSettings.TempRoot + import.TempFilePath + import.TempFileName));
            // The site serves bg.png and more.png but not inline.png, so two of the three
            // backgrounds have a temp file.
            Assert.Equal(2, db.GetList<D13>().Count(p => p.TempFileName != null && File.Exists(RunSettings.TempRoot + p.TempFilePath + p.TempFileName)));
            Assert.True(File.Exists(RunSettings.TempRoot + db.GetList<D19>().Single().TempFilePath + db.GetList<D19>().Single().TempFileName));

            // A second Collect has to leave these counts unchanged.
            var counts = new[] { db.GetList<D8>().Count, db.GetList<D12>().Count, db.GetList<D13>().Count, db.GetList<D21>().Count };
            LinkCollector.Collect(new DownloadOptions(), null);
            Assert.Equal(counts, new[] { db.GetList<D8>().Count, db.GetList<D12>().Count, db.GetList<D13>().Count, db.GetList<D21>().Count });
        }

        [Fact]
        public void ModesDecideWhatIsCollected()
        {
            using var site = new TestSite(new Dictionary<string, string>());
            // Gf and YanMan collect neither pictures nor files.
            foreach (var mode in new[] { ProcessType.Gf, ProcessType.YanMan })
            {
                RunSettings.Mode = mode;
                var db = Collect(site, mode.ToString(), (1, FileKind.Paa, "a.png"), (1, FileKind.Sc, "x"));
                Assert.Empty(db.GetList<D16>());
                Assert.Empty(db.GetList<D20>());
            }

            RunSettings.Mode = ProcessType.Gm;
            // Gm turns the Sc and Sp pages into file rows but not the Paa page, and collects no
            // pictures.
            var gm = Collect(site, "gm", (1, FileKind.Paa, "a.png"), (1, FileKind.Sc, "x"), (1, FileKind.Sp, "x"));
            Assert.Empty(gm.GetList<D16>());
            Assert.Equal(new[] { (int)FileKind.Sc, (int)FileKind.Sp }, gm.GetList<D20>().Select(p => p.FileCustomType).OrderBy(p => p));
            // A row added by hand survives the next Collect and nothing is duplicated: 2 + 1 = 3
            // rows.
            gm.InsertBulk(new List<D20> { new D20 { FileUrlGuid = Guid.NewGuid() } });
            LinkCollector.Collect(new DownloadOptions(), null);
            Assert.Equal(3, gm.GetList<D20>().Count);

            // Fc collects only the picture: one reference and one object, no link, background or
            // script rows.
            RunSettings.Mode = ProcessType.Fc;
            var fc = Collect(site, "fc", (1, FileKind.Paa, "a.png"));
            Assert.Single(fc.GetList<D16>());
            Assert.Single(fc.GetList<D17>());
            Assert.Empty(fc.GetList<D8>().Concat<object>(fc.GetList<D12>()).Concat(fc.GetList<D10>()));

            // With ImagesTakeBgImgs on, the stylesheet link and background are collected as well
            // but still no script; the flag stays on afterwards.
            RunSettings.ImagesTakeBgImgs = true;
            var fcg = Collect(site, "fcg", (1, FileKind.Paa, "a.png"));
            Assert.Single(fcg.GetList<D8>());
            Assert.Single(fcg.GetList<D12>());
            Assert.Empty(fcg.GetList<D10>());
        }

        [Fact]
        public void PictureDepthRuleFollowsJ1()
        {
            using var site = new TestSite(new Dictionary<string, string>());
            Gv.A23 = false;
            // d1.png sits on a depth-1 page and d2.png on a depth-2 page; the test expects both
            // for 0, only d2 for 1, only d1 for 2 and none for 3.
            var expected = new Dictionary<int, string[]> { [0] = new[] { "d1.png", "d2.png" }, [1] = new[] { "d2.png" }, [2] = new[] { "d1.png" }, [3] = new string[0] };
            foreach (var (j1, pictures) in expected)
            {
                AppState.CurrentInput.J1 = j1;
                var db = Collect(site, "j" + j1, (1, FileKind.Paa, "d1.png"), (2, FileKind.Paa, "d2.png"));
                Assert.Equal(pictures, db.GetList<D16>().Select(p => p.PictureHref).OrderBy(p => p));
            }
        }

        [Fact]
        public void DownloadPlacesFilesAndLogsFailures()
        {
            // The empty key serves the site root.
            using var site = new TestSite(new Dictionary<string, string> { [""] = "<html></html>", ["a/page"] = "<html></html>", ["a/b.css"] = "p{}" });
            // All four go through ObjectType.Page, the stylesheet and image included.
            var items = new[] { "", "a/page?id=3", "a/b.css?v=1", "missing.png" }.Select(p => new ResultItem { ObjectUrl = site.Url + p }).ToList();

            Downloader.Download(items, new DownloadOptions(), null, ObjectType.Page);

            // The root URL is saved as index.html with an empty folder path.
            Assert.Equal("|index.html", items[0].FilePath + "|" + items[0].FileName);
            // A path with a query keeps its folder and gets an 8-hex-digit suffix; the stylesheet
            // keeps .css the same way.
            Assert.Matches("^a/[|]page_[0-9a-f]{8}[.]html$", items[1].FilePath + "|" + items[1].FileName);
            Assert.Matches("^b_[0-9a-f]{8}[.]css$", items[2].FileName);
            // The missing file gets no save path, keeps its 404 status and has its URL written to
            // log.txt in the base directory.
            Assert.Null(items[3].FilePath);
            Assert.True(File.Exists(RunSettings.TempRoot + items[2].TempFilePath + items[2].TempFileName));
            Assert.Equal(404, items[3].HttpStatusCode);
            Assert.Contains(site.Url + "missing.png", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "log.txt")));
        }
    }
}
