/*
 * End-to-end tests that run Program.Main against TestSite's loopback server and inspect the saved
 * folder on disk. The first checks that every reference in the saved HTML and CSS is relative and
 * points at a saved file. The second checks that a run in mode Fc saves only its own site's files
 * after an earlier run of another site, and that "-c" reuses the existing folder. The third checks
 * the exit code and usage text for bad arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tool.Tests
{
    public class StartTests
    {
        private static readonly Regex Reference = new Regex(@"(?:src|href)=""([^""]*)""|srcset=""([^""]*)""|url\(\s*[""']?([^""')]+)|@import\s+""([^""]+)""");

        [Fact]
        public void StartCopiesSiteWithLocalRelativeReferences()
        {
            using var site = new TestSite(new Dictionary<string, string>
            {
                ["index.html"] = @"<html><head><link rel=""stylesheet"" href=""css/site.css""><script src=""js/app.js""></script></head>
<body><a href=""about.html"">About</a><img src=""img/a.png"" srcset=""img/a.png 1x, img/b.png 2x""><a href=""files/doc.zip"">zip</a></body></html>",
                ["about.html"] = @"<html><body><a href=""index.html#top"">Home</a><img src=""img/b.png""></body></html>",
                ["css/site.css"] = @"@import ""more.css""; body{background:url(../img/bg.png)} @font-face{font-family:f;src:url(../fonts/f.woff)}",
                ["css/more.css"] = @"h1{background:url(""../img/c.png"")}",
                ["js/app.js"] = @"var pic = ""../img/b.png"";",
                ["img/a.png"] = "a", ["img/b.png"] = "b", ["img/bg.png"] = "bg", ["img/c.png"] = "c", ["fonts/f.woff"] = "f", ["files/doc.zip"] = "zip",
            });
            var save = site.Root + "copy";

            // The save folder comes first, then the URLs to fetch. Main returns 0 on success.
            Assert.Equal(0, Program.Main(new[] { save, site.Url + "index.html", site.Url + "about.html", site.Url + "files/doc.zip" }));

            // The run makes exactly one folder under the save folder, so it is found by listing
            // instead of by name.
            var root = Directory.GetDirectories(save).Single() + "/";
            Assert.Contains(@"href=""about.html""", File.ReadAllText(root + "index.html"));
            Assert.Contains(@"href=""index.html#top""", File.ReadAllText(root + "about.html"));
            Assert.Contains(@"""img/b.png""", File.ReadAllText(root + "js/app.js"));
            // Each srcset value is split on commas and trimmed, and the part before the first
            // space is kept, giving one href per referenced file.
            var references = Directory.GetFiles(root, "*", SearchOption.AllDirectories).Where(p => Regex.IsMatch(p, @"\.(html|css)$"))
                .SelectMany(file => Reference.Matches(File.ReadAllText(file)).SelectMany(m => m.Groups.Values.Skip(1).Where(g => g.Success))
                    .SelectMany(g => g.Value.Split(',').Select(p => p.Trim().Split(' ')[0]))
                    .Select(href => (file, href))).ToList();
            // This fixed site yields 13 references across the saved HTML and CSS; changing the
            // site files or the regex changes the count.
            Assert.Equal(13, references.Count);
            Assert.All(references, r =>
            {
                // No colon means no scheme or absolute URL is left. The file must exist relative
                // to the referencing file once any #fragment is cut off.
                Assert.DoesNotContain(":", r.href);
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(r.file), r.href.Split('#')[0])), r.file + " -> " + r.href);
            });
        }

        [Fact]
        public void NewRunInFixedTempFolderCopiesOnlyItsOwnSite()
        {
            using var first = new TestSite(new Dictionary<string, string> { ["index.html"] = @"<html><body><img src=""img/pic.png""></body></html>", ["img/pic.png"] = "p" });
            using var second = new TestSite(new Dictionary<string, string> { ["index.html"] = @"<html><body><a href=""blog/post.html"">Post</a></body></html>", ["blog/post.html"] = "<html><body>Post</body></html>" });
            var save = second.Root + "b";
            try
            {
                // Both runs use mode Fc. The second run's folder must then hold only its two pages
                // and not the first site's picture.
                Assert.Equal(0, Program.Main(new[] { first.Root + "a", first.Url + "index.html", "-m", "Fc" }));
                Assert.Equal(0, Program.Main(new[] { save, second.Url + "index.html", second.Url + "blog/post.html", "-m", "Fc" }));
                var root = Directory.GetDirectories(save).Single();
                Assert.Equal(new[] { "blog/post.html", "index.html" }, Directory.GetFiles(root, "*", SearchOption.AllDirectories).Select(p => Path.GetRelativePath(root, p)).Order());
                // With "-c", the same save folder is reused rather than a second one created.
                Assert.Equal(0, Program.Main(new[] { save, second.Url + "index.html", "-m", "Fc", "-c" }));
                Assert.Equal(root, Directory.GetDirectories(save).Single());
            }
            finally { Directory.Delete(AppContext.BaseDirectory + "temp/t_images_127.0.0.1", true); }
        }

        /// <summary>
        /// No arguments, an ftp URL and an unknown mode each make Main return 1 and print the usage
        /// line.
        /// </summary>
        [Theory]
        [InlineData]
        [InlineData("save", "ftp://127.0.0.1/a.html")]
        [InlineData("save", "http://127.0.0.1/a.html", "-m", "Nope")]
        public void BadArgumentsPrintUsage(params string[] args)
        {
            // Console.Out is swapped for a StringWriter and restored in the finally, so other
            // tests write to the real console again.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try { Assert.Equal(1, Program.Main(args)); }
            finally { Console.SetOut(console); }
            Assert.StartsWith("Tool <save folder> <page url>", output.ToString());
        }
    }
}
