/*
 * Tests for CopyWriter. Each test reads temp files from the TestSite run folder, rewrites their
 * links through a ParseResult's UrlMaps and other maps, and writes the result under
 * SavePaths.GetSaveDirPath(). Helpers build items whose FilePath and FileName split a relative
 * save path; the page and download helpers also write the source text to run/ under a random name.
 * Each test calls one or more CopyWriter methods and reads the written files back to check the
 * rewritten text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tool.Common;
using Tool.Handler;
using Tool.Models;
using Xunit;

namespace Tool.Tests
{
    public class WriteTests
    {
        /// <summary>
        /// Splits at the last '/': "styles/a.css" gives FilePath "styles/" and FileName "a.css". A
        /// path without a slash gives an empty FilePath, since LastIndexOf returns -1.
        /// </summary>
        private static T Saved<T>(string path) where T : ResultItem, new()
        {
            return new T { FilePath = path.Substring(0, path.LastIndexOf('/') + 1), FileName = path.Substring(path.LastIndexOf('/') + 1) };
        }

        /// <summary>
        /// Writes html to run/&lt;guid&gt;.html when it is given and returns a page saved as
        /// sub/&lt;name&gt;. With null html no file is written, which is enough for tests that only
        /// check the returned list.
        /// </summary>
        private static D6 Page(TestSite site, string url, string name, int depth, string html)
        {
            var temp = Guid.NewGuid().ToString("N") + ".html";
            if (html != null) { File.WriteAllText(site.Root + "run/" + temp, html); }
            return new D6 { Guid = Guid.NewGuid(), ObjectUrl = url, FilePath = "sub/", FileName = name, TempFilePath = "run/", TempFileName = temp, Depth = depth, FileCustomType = 1 };
        }

        /// <summary>
        /// Saves one depth-1 page as sub/index.html and returns its text, so rewritten links are
        /// relative to sub/.
        /// </summary>
        private static string WritePage(TestSite site, string html, UrlMaps dict)
        {
            var d1 = new ParseResult { Maps = dict };
            d1.Pages.Add(Page(site, "http://h.test/sub/index.html", "index.html", 1, html));
            CopyWriter.Page(d1, null);
            return File.ReadAllText(SavePaths.GetSaveDirPath() + "sub/index.html");
        }

        [Fact]
        public void PageLinksBecomeRelativeAndPageIsCleaned()
        {
            using var site = new TestSite(new Dictionary<string, string>());
            var dict = new UrlMaps();
            // Map values are paths from the save root, and the writer makes them relative to the
            // page. From sub/, "styles/a.css" becomes "../styles/a.css".
            dict.PagesByUrl["http://h.test/sub/about.html"] = "sub/about.html";
            dict.SheetsByUrl["http://h.test/css/a.css"] = Saved<D9>("styles/a.css");
            dict.ScriptsByUrl["http://h.test/js/app.js"] = Saved<D11>("scripts/app.js");
            dict.PicturesByUrl["http://h.test/img/p.png"] = Saved<D17>("pics/p.png");
            dict.PicturesByUrl["http://h.test/img/p1.png"] = Saved<D17>("pics/p1.png");
            dict.BgImgsByUrl["http://h.test/img/bg.png"] = Saved<D13>("pics/bg.png");
            dict.FlashesByUrl["http://h.test/sub/m.swf"] = Saved<D15>("media/m.swf");

            var html = WritePage(site, @"<html><head><meta charset=""gbk""><meta http-equiv=""refresh"" content=""5;url=x"">
<meta http-equiv=""Content-Security-Policy"" content=""default-src 'self'""><link rel=""stylesheet"" href=""../css/a.css"" integrity=""sha-x"">
<script src=""/js/app.js""></script><script>var hm = document.createElement(""script""); hm.src = ""https://hm.baidu.com/hm.js?x"";</script><style>.b{background:url(../img/bg.png)}</style></head>
<body><a href=""about.html#team"">About</a><img src=""../img/p.png"" srcset=""../img/p1.png 1x, ../img/p2.png 2x""><img src=""../img/gone.png""><embed src=""m.swf""></body></html>", dict);

            // The gbk charset meta is rewritten to utf-8.
            Assert.Contains(@"<meta charset=""utf-8"">", html);
            // Mapped URLs become relative whatever form the href took: "../", root-absolute
            // "/js/app.js", or bare "m.swf", which resolves to /sub/m.swf.
            Assert.Contains(@"<link rel=""stylesheet"" href=""../styles/a.css"">", html);
            Assert.Contains(@"<script src=""../scripts/app.js"">", html);
            Assert.Contains("url(../pics/bg.png)", html);
            Assert.Contains(@"href=""about.html#team""", html);
            Assert.Contains(@"src=""../pics/p.png"" srcset=""../pics/p1.png 1x, http://h.test/img/p2.png 2x""", html);
            Assert.Contains(@"src=""http://h.test/img/gone.png""", html);
            Assert.Contains(@"<embed src=""../media/m.swf"">", html);
            // The integrity attribute, the refresh and CSP metas, and the inline script loading
            // the external analytics host are removed, and a fixed HTML comment is added.
            Assert.DoesNotContain("integrity", html);
            Assert.DoesNotContain("refresh", html);
            Assert.DoesNotContain("Content-Security-Policy", html);
            Assert.DoesNotContain("hm.baidu.com", html);
            Assert.Contains("<!-- 试用版生成 -->", html);
            // No "tool-map-" text is left in the output.
            Assert.DoesNotContain("tool-map-", html);
        }

        [Fact]
        public void PageListIsDeduplicatedAndCappedWhenUnregistered()
        {
            using var site = new TestSite(new Dictionary<string, string>());
            var d1 = new ParseResult();
            // Two entries for b.html that differ only by a query collapse into one. The returned
            // entry has the URL without the query.
            d1.Pages.Add(Page(site, "http://h.test/sub/b.html?deep", "b.html", 3, null));
            d1.Pages.Add(Page(site, "http://h.test/sub/b.html", "b.html", 2, null));
            Assert.Equal(new[] { "http://h.test/sub/b.html" }, CopyWriter.Page(d1, null).Select(p => p.ObjectUrl));

            // After eight more depth-10 pages are added, a single page is still returned with
            // Gv.A19 off.
            d1.Pages.AddRange(Enumerable.Range(0, 8).Select(i => Page(site, $"http://h.test/sub/d{i}.html", $"d{i}.html", 10, null)));
            Assert.Single(CopyWriter.Page(d1, null));
        }

        [Fact]
        public void CacheKeepsPagesThatExist()
        {
            using var site = new TestSite(new Dictionary<string, string>());
            var d1 = new ParseResult();
            d1.Pages.Add(Page(site, "http://h.test/sub/a.html", "a.html", 1, "<p>new</p>"));
            d1.Pages.Add(Page(site, "http://h.test/sub/b.html", "b.html", 1, "<p>new</p>"));
            // a.html already exists in the save folder. With ContinueLastRun it keeps its "old"
            // text while b.html is written, and both pages are still returned.
            Directory.CreateDirectory(SavePaths.GetSaveDirPath() + "sub");
            File.WriteAllText(SavePaths.GetSaveDirPath() + "sub/a.html", "old");
            CacheOptions.ContinueLastRun = true;

            Assert.Equal(2, CopyWriter.Page(d1, null).Count);
            Assert.Equal("old", File.ReadAllText(SavePaths.GetSaveDirPath() + "sub/a.html"));
            Assert.Contains("new", File.ReadAllText(SavePaths.GetSaveDirPath() + "sub/b.html"));
        }

        /// <summary>
        /// Like Saved, but also sets the URL and extension and writes text to a random temp file in
        /// run/ for the writer to read.
        /// </summary>
        private static T Download<T>(TestSite site, string url, string save, string text) where T : ResultItem, new()
        {
            var item = Saved<T>(save);
            item.ObjectUrl = url;
            item.FileExtensionName = Path.GetExtension(save);
            item.TempFilePath = "run/";
            item.TempFileName = Guid.NewGuid().ToString("N");
            File.WriteAllText(site.Root + "run/" + item.TempFileName, text);
            return item;
        }

        [Fact]
        public void SheetsScriptsAndFilesAreWrittenWithLocalLinks()
        {
            using var site = new TestSite(new Dictionary<string, string>());
            AppState.Hosts = new List<string> { "h.test" };
            var d1 = new ParseResult();
            d1.Maps.SheetsByUrl["http://h.test/css/more.css"] = Saved<D9>("styles/more.css");
            d1.Maps.BgImgsByUrl["http://h.test/img/bg.png"] = Saved<D13>("pics/bg.png");
            d1.Maps.FontsByUrl["http://h.test/fonts/f.woff"] = Saved<D19>("type/f.woff");
            // In the sheet, the @import stays as written and mapped url()s become relative to
            // styles/. The unmapped none.png becomes absolute.
            d1.Sheets.Add(Download<D9>(site, "http://h.test/css/site.css", "styles/site.css", @"@import ""more.css""; body{background:url(../img/bg.png)} @font-face{font-family:f;src:url(../fonts/f.woff)} a{background:url(../img/none.png)}"));
            // Script literals are swapped for the stored Path as is, not made relative to
            // scripts/. lib.js, i/a.png and s.css are looked up by the literal itself, while
            // p.html is matched through ScriptPageLinks on the script's URL. The sourceMappingURL
            // comment line is dropped, leaving the trailing newline.
            var script = Download<D11>(site, "http://h.test/js/app.js", "scripts/app.js", "load('lib.js'); img.src = 'i/a.png'; css('s.css'); go('p.html');\n//# sourceMappingURL=app.js.map");
            d1.Scripts.Add(script);
            d1.Maps.ScriptLinks["lib.js"] = new ScriptLink { Path = "scripts/lib.js" };
            d1.Maps.PictureLinks["i/a.png"] = new ScriptLink { Path = "pics/a.png" };
            d1.Maps.CssLinks["s.css"] = new ScriptLink { Path = "styles/s.css" };
            d1.ScriptPageLinks.Add(new ScriptLink { Link = "p.html", JsUrl = script.ObjectUrl, Path = "sub/p.html" });
            d1.Pictures.Add(Download<D17>(site, "http://h.test/img/a.png", "pics/a.png", "png"));

            // Link, Script and Picture each write their own list; the picture's temp text is
            // copied unchanged.
            CopyWriter.Link(d1, null);
            CopyWriter.Script(d1, null);
            CopyWriter.Picture(d1, null);

            var root = SavePaths.GetSaveDirPath();
            Assert.Equal(@"@import ""more.css""; body{background:url(../pics/bg.png)} @font-face{font-family:f;src:url(../type/f.woff)} a{background:url(http://h.test/img/none.png)}", File.ReadAllText(root + "styles/site.css"));
            Assert.Equal("load('scripts/lib.js'); img.src = 'pics/a.png'; css('styles/s.css'); go('sub/p.html');\n", File.ReadAllText(root + "scripts/app.js"));
            Assert.Equal("png", File.ReadAllText(root + "pics/a.png"));

            // In Zip mode, File turns the absolute link on h.test, the host listed in
            // AppState.Hosts, into the root-relative "/x.html".
            RunSettings.Mode = ProcessType.Zip;
            d1.Files.Add(Download<D20>(site, "http://h.test/f/list.html", "f/list.html", @"<a href=""http://h.test/x.html"">x</a>"));
            CopyWriter.File(d1, null);
            Assert.Equal(@"<a href=""/x.html"">x</a>", File.ReadAllText(root + "f/list.html"));
        }

        [Fact]
        public void RegisteredRunsRewriteRawMatchesAndDropPreloads()
        {
            using var site = new TestSite(new Dictionary<string, string>());
            var dict = new UrlMaps();
            dict.PicturesByUrl["http://h.test/img/r.png"] = Saved<D17>("pics/r.png");
            // With Gv.A19 on, the raw picture pattern's capture is rewritten through
            // PicturesByUrl, and the preload link is removed from the page.
            Gv.A19 = true;
            RawHtmlPatterns.Pictures = @"data-bg=""([^""]+)""";
            try
            {
                var html = WritePage(site, @"<html><head><link rel=""preload"" href=""x.js""></head><body><div data-bg=""../img/r.png""></div></body></html>", dict);
                Assert.Contains(@"data-bg=""../pics/r.png""", html);
                Assert.DoesNotContain("preload", html);
            }
            finally
            {
                Gv.A19 = false;
                RawHtmlPatterns.Pictures = null;
            }
        }

        [Fact]
        public void UnsavedPageLinksTakeTheirSetValue()
        {
            using var site = new TestSite(new Dictionary<string, string>());
            var page = @"<html><body><a href=""gone.html"" target=""_blank"">x</a></body></html>";
            // By default, a link to a page that was not saved keeps its href and target.
            Assert.Contains(@"<a href=""gone.html"" target=""_blank"">", WritePage(site, page, new UrlMaps()));

            // With a Value set and Gv.A19 on, the href takes that value and target changes from
            // _blank to _self.
            UnsavedPageLink.Value = "javascript:void(0)";
            Gv.A19 = true;
            try
            {
                Assert.Contains(@"<a href=""javascript:void(0)"" target=""_self"">", WritePage(site, page, new UrlMaps()));
            }
            finally
            {
                // The empty Value and the cleared flag restore the default behaviour for other
                // tests.
                UnsavedPageLink.Value = "";
                Gv.A19 = false;
            }
        }
    }
}
