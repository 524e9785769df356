/*
 * Unit tests for the static helpers in Tool.Common. Each test loads settings from a
 * ProcessingInput or a static field, calls one helper, and checks the string or list it returns.
 * Loaded configuration lives in static state between the load and apply calls, so several tests
 * reload an empty input or restore fields in a finally block. The Registered wrapper sets Gv.A19
 * only for the code it runs, which lets one test compare a helper's output with the flag on and
 * with it off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JWT;
using JWT.Algorithms;
using JWT.Serializers;
using Tool.Common;
using Tool.Models;
using Xunit;

namespace Tool.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Runs the test body with Gv.A19 set to true. The finally clears the flag even when an
        /// assertion throws, so later tests in the same process start with it false.
        /// </summary>
        private static void Registered(Action test)
        {
            Gv.A19 = true;
            try { test(); }
            finally { Gv.A19 = false; }
        }

        [Fact]
        public void RegexFilterRemovesMatchesAndLogsBadPattern()
        {
            Registered(() =>
            {
                // Patterns are split on CRLF, one per line. "ad" also removes "AD", so matching
                // ignores case, and the digit runs go too: "a1 bAD22" loses "1", "AD" and "22" and
                // becomes "a b".
                RegexFilter.LoadExcludePatterns(new ProcessingInput { G1 = "\\d+\r\nad" });
                Assert.Equal("a b", RegexFilter.RemoveExcluded("a1 bAD22"));

                // An empty pattern text and then an invalid "(" both load without throwing. "a1("
                // comes back unchanged, so the earlier \d+ pattern is no longer active, and the
                // bad pattern's message StringTable.TextValue001 is appended to log.txt beside the
                // test binaries.
                RegexFilter.LoadExcludePatterns(new ProcessingInput { G1 = "" });
                RegexFilter.LoadExcludePatterns(new ProcessingInput { G1 = "(" });
                Assert.Equal("a1(", RegexFilter.RemoveExcluded("a1("));
                Assert.Contains(StringTable.TextValue001, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "log.txt")));
            });
        }

        [Fact]
        public void ReplacementRulesReplacePairsAndSkipLinesWithoutBar()
        {
            Registered(() =>
            {
                // Each line is split on '|' into a find and replace pair. "green" has no bar and
                // is skipped, and the trailing empty line adds nothing, so only "red" becomes
                // "blue".
                ReplacementRules.LoadPairs(new ProcessingInput { E1 = "red|blue\r\ngreen\r\n" });
                Assert.Equal("blue green", ReplacementRules.ApplyReplacements("red green"));
            });
            // With Gv.A19 false for both the load and the apply call, the same pair leaves "red"
            // untouched.
            ReplacementRules.LoadPairs(new ProcessingInput { E1 = "red|blue" });
            Assert.Equal("red", ReplacementRules.ApplyReplacements("red"));
        }

        [Fact]
        public void TermReplacerLinksKeywordsOnlyInText()
        {
            Registered(() =>
            {
                // The keyword is linked only in body text. The title, the class attribute value,
                // the text of the existing anchor and the script body all keep "cat", which is why
                // the expected string is the input with only "a cat</p>" replaced.
                TermReplacer.LoadTerms(new ProcessingInput { R7 = true, R8 = "cat", R9 = "http://k/" });
                var html = "<html><head><title>cat</title></head><body><p class=\"cat\">a cat</p><a href=\"x\">cat</a><script>var cat;</script></body></html>";
                var result = TermReplacer.ApplyTerms(html);
                Assert.Equal(html.Replace("a cat</p>", "a <a href=\"http://k/\">cat</a></p>"), result);

                // With both "cat" and "cat food" loaded, the longer phrase is linked whole rather
                // than as a linked "cat" followed by " food". The lone "cat" still gets its own
                // link.
                TermReplacer.LoadTerms(new ProcessingInput { R7 = true, R8 = "cat\r\ncat food", R9 = "http://k/" });
                Assert.Equal("<p><a href=\"http://k/\">cat food</a>, <a href=\"http://k/\">cat</a></p>", TermReplacer.ApplyTerms("<p>cat food, cat</p>"));
            });
            // Loading an empty ProcessingInput replaces the terms this test loaded, so other tests
            // start without them.
            TermReplacer.LoadTerms(new ProcessingInput());
        }

        [Fact]
        public void SeparatorInserterNeedsRegisteredUnblockedRun()
        {
            // The marker and filler settings are file paths, so both files are written to a fresh
            // temp folder first; with no flag set, the first load leaves "a<br>b" unchanged.
            var dir = Directory.CreateTempSubdirectory().FullName;
            var markers = Path.Combine(dir, "m.txt");
            var fillers = Path.Combine(dir, "f.txt");
            File.WriteAllText(markers, "<br>");
            File.WriteAllText(fillers, "--");
            var input = new ProcessingInput { Q1 = markers, Q2 = fillers, Q3 = 2 };

            SeparatorInserter.LoadSeparatorConfig(input);
            Assert.Equal("a<br>b", SeparatorInserter.InsertSeparators("a<br>b"));

            // Even with Gv.A15 true and the config loaded under Registered, the text is still
            // unchanged. The finally clears A15 again.
            Gv.A15 = true;
            try
            {
                Registered(() => SeparatorInserter.LoadSeparatorConfig(input));
                Assert.Equal("a<br>b", SeparatorInserter.InsertSeparators("a<br>b"));
            }
            finally { Gv.A15 = false; }
        }

        [Fact]
        public void RandomWordAppenderAddsLinksBeforeBodyEnd()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "w.txt");
            // Three "url|label" lines, so the appender has more entries than the two it is asked
            // for.
            File.WriteAllText(file, "http://a/|A\nhttp://b/|B\nhttp://c/|C\n");
            Registered(() =>
            {
                // With F2 = 2, exactly two anchors appear, counted by splitting on "<a href=" and
                // subtracting one. With F3 true they carry target="_blank", and they sit just
                // before </body>.
                RandomWordAppender.LoadRandomWords(new ProcessingInput { F1 = file, F2 = 2, F3 = true });
                var result = RandomWordAppender.AppendRandomWords("<body>x</body>");
                Assert.Equal(2, result.Split("<a href=").Length - 1);
                Assert.Contains("target=\"_blank\">", result);
                Assert.EndsWith("</a></body>", result);

                // A word file that does not exist loads no words, and the page comes back exactly
                // as given.
                RandomWordAppender.LoadRandomWords(new ProcessingInput { F1 = file + ".missing", F2 = 2 });
                Assert.Equal("<body>x</body>", RandomWordAppender.AppendRandomWords("<body>x</body>"));
            });
        }

        [Fact]
        public void ExtensionFilterDropsListedExtensions()
        {
            // Extensions are '|'-separated and loaded with the flag on, but the filter itself runs
            // with it off. The finally loads null so later tests are not filtered.
            Registered(() => ExtensionFilter.LoadExtensions("ZIP|exe"));
            try
            {
                var items = new[] { "http://h/a.zip", "http://h/b.exe?x=1", "http://h/c.html", "http://h/d" }
                    .Select(p => new ResultItem { ObjectUrl = p }).ToList();
                Assert.Equal(new[] { "http://h/c.html", "http://h/d" }, ExtensionFilter.FilterByExtension(items).Select(p => p.ObjectUrl));
            }
            finally { ExtensionFilter.LoadExtensions(null); }
        }

        [Fact]
        public void ParsedEntriesReadKeyValueLines()
        {
            // Of the five lines only css and img survive: "|empty" has no key, "nobar" has no bar,
            // and "js| " has a blank value.
            AppState.CurrentInput = new ProcessingInput { A11 = "css|styles\r\n|empty\r\nnobar\r\njs| \r\nimg|pictures" };
            try
            {
                // The same CurrentInput gives null with Gv.A19 false and the parsed pairs once the
                // flag is true.
                Assert.Null(AppState.ParsedEntries);
                Registered(() => Assert.Equal(new[] { "css=styles", "img=pictures" }, AppState.ParsedEntries.Select(p => p.Key + "=" + p.Value)));
            }
            finally { AppState.CurrentInput = new ProcessingInput(); }
        }

        [Fact]
        public void DirectoryNamerNamesFoldersByModeAndReusesLastWithCache()
        {
            // SaveRoot and TempRoot point at a fresh temp folder, so the existence checks below
            // see only folders this test creates.
            var root = Directory.CreateTempSubdirectory().FullName + "/";
            RunSettings.SaveRoot = root;
            RunSettings.TempRoot = root + "tmp/";
            try
            {
                // In the default mode the name gets the FileNamePrefixes.Bi prefix and the port's
                // ':' is dropped, so "a.com:8000" becomes "_a.com8000" after the prefix.
                Assert.Equal(FileNamePrefixes.Bi + "_a.com8000", DirectoryNamer.BuildFileName("a.com:8000"));
                RunSettings.Mode = ProcessType.Fc;
                // Mode Fc switches the prefix to TextTable.TextTheta. The target directory becomes
                // "temp" plus a "t_"-prefixed folder, as a relative path.
                Assert.Equal(TextTable.TextTheta + "_a.com", DirectoryNamer.BuildFileName("a.com"));
                Assert.Equal("temp" + Path.DirectorySeparatorChar + "t_x", DirectoryNamer.GetTargetDirectory("x"));

                // Once TempSaveDir is set, GetSaveDirectory returns "x" while no such folder
                // exists under SaveRoot, and "x_2" once "x" exists.
                AppState.TempSaveDir = DirectoryNamer.GetTargetDirectory("x");
                Assert.Equal("x", DirectoryNamer.GetSaveDirectory("x"));
                Directory.CreateDirectory(root + "x");
                Assert.Equal("x_2", DirectoryNamer.GetSaveDirectory("x"));
                Directory.CreateDirectory(root + "x_2");
                // With ContinueLastRun set, the existing "x_2" is reused instead of moving on to
                // another suffix.
                CacheOptions.ContinueLastRun = true;
                Assert.Equal("x_2", DirectoryNamer.GetSaveDirectory("x"));
            }
            finally
            {
                // Mode, cache flag, roots and TempSaveDir go back to their defaults, so the static
                // state does not leak into other tests.
                RunSettings.Mode = ProcessType.Fa;
                CacheOptions.ContinueLastRun = false;
                RunSettings.SaveRoot = RunSettings.TempRoot = null;
                AppState.TempSaveDir = null;
            }
        }

        [Fact]
        public void ThemeSettingsKeepEveryKindWhenUnregistered()
        {
            // All six J flags are false and Gv.A19 is off, yet every resource kind and every
            // display option comes back true.
            ThemeSettingsHolder.LoadSettings(new ProcessingInput { J3 = false, J4 = false, J5 = false, J6 = false, J7 = false, J8 = false });
            var s = ThemeSettingsHolder.Settings;
            Assert.True(s.BgImgs && s.StyleSheets && s.Scripts && s.Fonts && s.Flash && s.Pictures);
            var d = ThemeSettingsHolder.DisplayOptions;
            Assert.True(d.BgImg && d.Link && d.Font);
        }

        [Fact]
        public void EncryptionHelperHashesAndRoundTrips()
        {
            // Md5Encrypt returns the lower-case hex MD5 digest; the expected value is the
            // well-known digest of "abc".
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EncryptionHelper.Md5Encrypt("abc"));
            // Encrypt and Decrypt round-trip text with non-ASCII characters and a space under the
            // same key string.
            var secret = EncryptionHelper.Encrypt("机器 123", "12345678key");
            Assert.NotEqual("机器 123", secret);
            Assert.Equal("机器 123", EncryptionHelper.Decrypt(secret, "12345678key"));
        }

        [Fact]
        public void JwtTokenReaderReadsTokenOnlyWithItsKey()
        {
            // The token is built with the JWT library's HS256 encoder, so the reader is checked
            // against a standard signed token.
            var serializer = new JsonNetSerializer();
            var token = new JwtEncoder(new HMACSHA256Algorithm(), serializer, new JwtBase64UrlEncoder())
                .Encode(new Dictionary<string, object> { { "McId", "m1" }, { "End", 42L } }, "right-key");
            var reader = new JwtTokenReader(serializer, new JwtBase64UrlEncoder());
            // With the signing key, the claims fill Rif's McId and End, with End read back as a
            // long. With another key, GetModel returns null instead of throwing.
            var license = reader.GetModel<Rif>(token, "right-key");
            Assert.Equal("m1", license.McId);
            Assert.Equal(42L, license.End);
            Assert.Null(reader.GetModel<Rif>(token, "wrong-key"));
        }

        [Fact]
        public void UrlExtractorReadsLabelledLines()
        {
            Assert.True(UrlExtractor.TryExtractUrl("首页 网址：example.com/a", out var url));
            Assert.Equal("http://example.com/a", url);
            Assert.True(UrlExtractor.TryExtractHost("主站 域名: https://www.example.com/a", out var host));
            Assert.Equal("www.example.com/", host);
            // A bare address with no label and colon is not extracted.
            Assert.False(UrlExtractor.TryExtractUrl("example.com", out _));
        }
    }
}
