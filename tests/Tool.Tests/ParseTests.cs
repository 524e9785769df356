/*
 * Tests for the HTML, CSS and script parsers in Tool.Parse. Pages are built in memory by the Page
 * helper, or read from a temp run folder through PageReader. Each parser adds to a ParseResult
 * passed by ref: link entries keep the href as written next to its absolute URL and type or flag.
 * PageReader also fills the deduplicated object lists. Static settings such as RunSettings,
 * RawHtmlPatterns, AppState.HostSet and Gv.A19 steer the parsers, so tests that change them
 * restore them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tool.Common;
using Tool.Models;
using Tool.Parse;
using Xunit;

namespace Tool.Tests
{
    public class ParseTests
    {
        private static PageParam Page(string html, string url = "http://h.test/index.html")
        {
            return new PageParam { Doc = Obe.AsHtmlDocument(html), Html = html, Guid = Guid.NewGuid(), Url = url, ResUri = new Uri(url) };
        }

        [Fact]
        public void GetPageUrlListsReferencesAndObjects()
        {
            var run = Directory.CreateTempSubdirectory().FullName + "/";
            File.WriteAllText(run + "p.html", @"<html><head><base href=""http://h.test/sub/"">
<link rel=""stylesheet"" href=""css/a.css""><link rel=""icon"" href=""fav.ico""><link rel=""preload"" href=""p.js"">
<script src=""js/app.js""></script>
<style>body{background:url(img/bg.png)} @font-face{font-family:f;src:url('fonts/f.woff2')}</style></head>
<body style=""background-image:url(img/bg2.png)""><img src=""img/a.png"" srcset=""img/a1.png 1x, img/a2.png 2x""><img src=""img/a.png"">
<embed src=""media/m.swf""></body></html>");
            var dataDir = RunSettings.TempRoot;
            // The page is read from TempRoot joined with TempFilePath and TempFileName, so
            // TempRoot is pointed at the run folder and put back in the finally.
            RunSettings.TempRoot = run;
            ThemeSettingsHolder.LoadSettings(new ProcessingInput());
            try
            {
                var d1 = PageReader.GetPageUrl(new D60 { PageGuid = Guid.NewGuid(), ObjectUrl = "http://h.test/index.html", TempFilePath = "", TempFileName = "p.html" });

                // Stylesheet, icon and preload links all land in SheetLinks in document order, and
                // only the preload link has IsPreFile set.
                Assert.Equal(new[] { "css/a.css|http://h.test/sub/css/a.css|False", "fav.ico|http://h.test/sub/fav.ico|False", "p.js|http://h.test/sub/p.js|True" },
                    d1.SheetLinks.Select(p => $"{p.LinkHref}|{p.LinkUrl}|{p.IsPreFile}"));
                Assert.Equal("js/app.js", Assert.Single(d1.ScriptLinks).ScriptHref);
                // srcset is split into one link per candidate, and the second img with the same
                // src adds a second a.png link.
                Assert.Equal(new[] { "img/a.png", "img/a.png", "img/a1.png", "img/a2.png" }, d1.PictureLinks.Select(p => p.PictureHref).OrderBy(p => p));
                Assert.Equal(new[] { "img/bg.png", "img/bg2.png" }, d1.BgImgLinks.Select(p => p.BgImgHref).OrderBy(p => p));
                Assert.Equal("http://h.test/sub/fonts/f.woff2", Assert.Single(d1.FontLinks).FontUrl);
                Assert.Equal("http://h.test/sub/media/m.swf", Assert.Single(d1.FlashLinks).FlashUrl);

                // Only the stylesheet link becomes a sheet object. Picture objects are
                // deduplicated by URL: four links (a, a, a1, a2) give three pictures.
                Assert.Equal("http://h.test/sub/css/a.css", Assert.Single(d1.Sheets).ObjectUrl);
                Assert.Single(d1.Scripts);
                Assert.Equal(3, d1.Pictures.Count);
                Assert.Equal(2, d1.BgImgs.Count);
                Assert.Single(d1.Fonts);
                Assert.Single(d1.Flashes);
            }
            finally { RunSettings.TempRoot = dataDir; }
        }

        [Fact]
        public void HyperLinksFollowPrefixIncludeExcludeAndDomainRules()
        {
            var page = Page(@"<a href=""#top""></a><a href=""mailto:a@b""></a><a href=""docs/a.html#x""></a><a href=""docs/private.html""></a>
<a href=""other.html""></a><a href=""http://other.test/docs/x.html""></a><a onclick=""go('docs/r.html')"" href=""#""></a>");
            // h.test is put in HostSet. The include list keeps only URLs containing "docs", and
            // the exclude list drops those containing "private".
            AppState.HostSet.Add("h.test");
            RunSettings.PageIncludes = new List<string> { "docs" };
            RunSettings.PageExcludes = new List<string> { "private" };
            var selectors = RunSettings.PageSelectors;
            try
            {
                // Only docs/a.html survives, with its #x fragment stripped. "#top" and mailto are
                // skipped, private.html is excluded, other.html lacks "docs", and the other.test
                // link has the wrong host.
                Assert.Equal(new[] { "http://h.test/docs/a.html" }, PageParser.GetHyperLinkUrl(false, page, true, true, false).Select(p => p.PageHyperLinkToUrl));
                // Flipping the first or the two middle arguments gives two and three links from
                // the same page. The counts pin how each boolean widens what passes.
                Assert.Equal(2, PageParser.GetHyperLinkUrl(true, page, true, true, false).Count);
                Assert.Equal(3, PageParser.GetHyperLinkUrl(false, page, false, false, false).Count);

                // A selector setting matches a elements, reads their onclick value and applies the
                // regex to it. With the last argument true, only the onclick target is returned.
                RunSettings.PageSelectors = new List<SelectorSetting> { new SelectorSetting { Selector = "a", Attribute = "onclick", Regex = @"[\w/]+\.html" } };
                var link = Assert.Single(PageParser.GetHyperLinkUrl(false, page, true, true, true));
                // The link keeps the matched text, sets IsReplace and records the attribute it
                // came from.
                Assert.Equal("docs/r.html", link.PageHyperLink);
                Assert.True(link.IsReplace);
                Assert.Equal("onclick", link.HtmlAttribute.Name);
            }
            finally
            {
                AppState.HostSet.Clear();
                RunSettings.PageIncludes = new List<string>();
                RunSettings.PageExcludes = new List<string>();
                RunSettings.PageSelectors = selectors;
            }
        }

        [Fact]
        public void CommentsAndRawMatchesNeedRegistration()
        {
            var page = Page(@"<head><!--[if lt IE 9]><script src=""ie.js""></script><link rel=""stylesheet"" href=""ie.css""><![endif]--></head>
<body><div data-bg=""img/raw.png""></div><div data-file=""files/a.zip""></div></body>");
            // Capture group 1 of each raw pattern is taken as the URL.
            RawHtmlPatterns.Pictures = @"data-bg=""([^""]+)""";
            RawHtmlPatterns.Files = @"data-file=""([^""]+)""";
            try
            {
                // With Gv.A19 false, none of the four parsers reads the conditional comment or the
                // raw patterns, so all four lists stay empty.
                var d1 = new ParseResult();
                PageParser.GetScriptUrl(page, ref d1);
                PageParser.GetLinkUrl(page, ref d1);
                PageParser.GetPictureUrl(page, ref d1);
                PageParser.GetFileUrl(page, ref d1);
                Assert.Empty(d1.SheetLinks.Concat<object>(d1.ScriptLinks).Concat(d1.PictureLinks).Concat(d1.FileLinks));

                // With the flag on, the same ParseResult gains the script and stylesheet inside
                // the conditional comment (both with type 2), the raw picture match (type 3) and
                // the raw file match. All resolve against the page URL.
                Gv.A19 = true;
                PageParser.GetScriptUrl(page, ref d1);
                PageParser.GetLinkUrl(page, ref d1);
                PageParser.GetPictureUrl(page, ref d1);
                PageParser.GetFileUrl(page, ref d1);
                Assert.Equal("http://h.test/ie.js", Assert.Single(d1.ScriptLinks, p => p.ScriptType == 2).ScriptUrl);
                Assert.Equal("http://h.test/ie.css", Assert.Single(d1.SheetLinks, p => p.LinkType == 2).LinkUrl);
                Assert.Equal("http://h.test/img/raw.png", Assert.Single(d1.PictureLinks, p => p.PicutureType == 3).PictureUrl);
                Assert.Equal("http://h.test/files/a.zip", Assert.Single(d1.FileLinks).FileUrl);
            }
            finally
            {
                Gv.A19 = false;
                RawHtmlPatterns.Pictures = null;
                RawHtmlPatterns.Files = null;
            }
        }

        [Fact]
        public void StyleSheetUrlsFollowTheirSwitches()
        {
            // The sheet mixes an @import, a plain rule, an @media block holding a data: URL, and
            // an @font-face.
            var sheet = Obe.AsStyleSheet(@"@import url('more.css'); a{color:red;background:url(a.png)} @media (max-width:9px){b{background-image:url(""m.png""),url(data:image/png;base64,AA)}}
@font-face{font-family:f;src:url(f.woff2) format('woff2')}");
            var param = new SheetParam { Doc = sheet, Url = "http://h.test/css/s.css", Uri = new Uri("http://h.test/css/s.css") };
            var d1 = new ParseResult();
            // With default options, background images from plain and @media rules are collected
            // and the data: URL is skipped. Each URL resolves against the sheet's own folder, so
            // m.png becomes /css/m.png. The @import keeps its href as a sheet link.
            CssLinkParser.GetUrls(param, ref d1, new DisplayOptionsModel());
            Assert.Equal(new[] { "a.png", "m.png" }, d1.BgImgLinks.Select(p => p.BgImgHref));
            Assert.Equal("http://h.test/css/m.png", d1.BgImgLinks[1].BgImgUrl);
            Assert.Equal("http://h.test/css/f.woff2", Assert.Single(d1.FontLinks).FontUrl);
            Assert.Equal("more.css", Assert.Single(d1.SheetLinks).LinkHref);

            d1 = new ParseResult();
            // Turning off BgImg, Font and Link leaves all three lists empty, so each switch gates
            // one kind.
            CssLinkParser.GetUrls(param, ref d1, new DisplayOptionsModel { BgImg = false, Font = false, Link = false });
            Assert.Empty(d1.BgImgLinks.Concat<object>(d1.FontLinks).Concat(d1.SheetLinks));
        }

        [Fact]
        public void ScriptStringsAreSortedByKind()
        {
            // Quoted strings are sorted by extension: the script, the image (upper-case extension
            // and query allowed), the stylesheet, and both .html and .htm pages. "hello" has no
            // known extension and is in none of the checked lists.
            var jdl = ScriptParser.GetStrings("load('a.js'); img.src = \"i/b.PNG?x=1\"; css('c.css'); go('p.html', 'q.htm'); say('hello');");
            Assert.Equal(new[] { "a.js" }, jdl.Js);
            Assert.Equal(new[] { "i/b.PNG?x=1" }, jdl.Picture);
            Assert.Equal(new[] { "c.css" }, jdl.Css);
            Assert.Equal(new[] { "p.html", "q.htm" }, jdl.Page);
        }
    }
}
