/*
 * Runs the whole copy from the command line. It reads the save folder, page URLs and flags, sets
 * the static run state, downloads the given pages, stores them and lets LinkCollector gather what
 * they reference. Each enabled object kind is then fetched once per URL and written back. Build
 * reloads everything into lookup maps and adds links found inside downloaded scripts, and
 * CopyWriter writes each kind out in turn. The steps share state through RunSettings, AppState and
 * the rows stored through DownloadDa and UrlDa, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DwrUtility;
using DwrUtility.Lists;
using Tool.Common;
using Tool.DataAccess;
using Tool.Handler;
using Tool.Models;
using Tool.Parse;
using Tool.Service;

namespace Tool
{
    internal class Program
    {
        private const string Usage = "Tool <save folder> <page url> [<page url> ...] [-m <ProcessType>] [-c]";

        internal static int Main(string[] args)
        {
            // The first argument that is neither -c nor -m (with its value) becomes the save
            // folder, even if it looks like a URL. Every later one must be an absolute http or
            // https URL; anything else prints usage and returns 1.
            string save = null;
            var urls = new List<Uri>();
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "-c") { CacheOptions.ContinueLastRun = true; }
                else if (args[i] == "-m")
                {
                    // Enum.TryParse also accepts any number, so "-m 99" parses and IsDefined
                    // rejects it; case is ignored, and a trailing -m with no value prints usage.
                    if (i + 1 == args.Length || !Enum.TryParse(args[++i], true, out ProcessType mode) || !Enum.IsDefined(mode)) { return PrintUsage(); }
                    RunSettings.Mode = mode;
                }
                else if (save == null) { save = args[i]; }
                else if (args[i].IsHttpUrl() && args[i].ToUri() != null) { urls.Add(args[i].ToUri()); }
                else { return PrintUsage(); }
            }

            // At least one URL is required, so "Tool out" alone fails here.
            if (save == null || urls.Count == 0) { return PrintUsage(); }

            // Makes legacy code-page encodings available to Encoding.GetEncoding, which .NET Core
            // does not provide by default.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Action<ProgressMessage> report = d => Console.WriteLine(d.Message);
            var downloadOptions = new DownloadOptions();

            // Trailing slashes are trimmed and one "/" added, so "out" and "out/" both give "<full
            // path>/out/".
            RunSettings.SaveRoot = Path.GetFullPath(save).Tes() + "/";
            Directory.CreateDirectory(RunSettings.SaveRoot);
            RunSettings.TempRoot = RunSettings.DownloadRoot = AppContext.BaseDirectory;
            // Hosts of all given URLs without duplicates, kept both as a list and in HostSet.
            AppState.Hosts = urls.Select(p => p.Host).Distinct().ToList();
            AppState.HostSet.UnionWith(AppState.Hosts);

            // The temp and save folder names both come from the first URL's host only.
            var name = DirectoryNamer.BuildFileName(urls[0].Host);
            AppState.TempSaveDir = DirectoryNamer.GetTargetDirectory(name);
            // Unless -c is given, the last run's temp folder for this name is deleted; this
            // matters because Downloader skips any item whose temp file still exists.
            if (!CacheOptions.ContinueLastRun && Directory.Exists(RunSettings.TempRoot + AppState.TempSaveDir)) { Directory.Delete(RunSettings.TempRoot + AppState.TempSaveDir, true); }
            AppState.SaveDir = DirectoryNamer.GetSaveDirectory(name);

            // ThemeSettingsHolder has to be loaded here, before its Settings are read below to
            // choose which kinds to fetch.
            var input = AppState.CurrentInput;
            RegexFilter.LoadExcludePatterns(input);
            ReplacementRules.LoadPairs(input);
            TermReplacer.LoadTerms(input);
            SeparatorInserter.LoadSeparatorConfig(input);
            RandomWordAppender.LoadRandomWords(input);
            ThemeSettingsHolder.LoadSettings(input);

            var pages = urls.Select(p => p.GetLeftPart(UriPartial.Query)).Distinct().Select(p =>
            {
                var guid = Guid.NewGuid();
                return new D60 { Guid = guid, PageGuid = guid, ObjectUrl = p, Depth = 1 };
            }).ToList();
            Downloader.Download(pages, downloadOptions, report, ObjectType.Page);
            // A page whose content type mentions html is Paa, anything else Sc; a page whose
            // download failed before the headers were read still has no ContentType, so it becomes
            // Sc.
            pages.ForEach(p => p.FileCustomType = (int)(p.ContentType.IsContain("html") ? FileKind.Paa : FileKind.Sc));
            // The rows are stored first because Collect is given no page list and works from what
            // is stored.
            new DownloadDa().InsertBulk(pages);

            LinkCollector.Collect(downloadOptions, report);

            var db = new UrlDa();
            var kinds = ThemeSettingsHolder.Settings;
            // Each kind is fetched only when its theme setting is on; plain files (D20) always
            // are.
            Fetch<D9>(db, kinds.StyleSheets, ObjectType.Link, downloadOptions, report);
            Fetch<D11>(db, kinds.Scripts, ObjectType.Script, downloadOptions, report);
            Fetch<D13>(db, kinds.BgImgs, ObjectType.BgImg, downloadOptions, report);
            Fetch<D19>(db, kinds.Fonts, ObjectType.Font, downloadOptions, report);
            Fetch<D15>(db, kinds.Flash, ObjectType.Flash, downloadOptions, report);
            Fetch<D17>(db, kinds.Pictures, ObjectType.Picture, downloadOptions, report);
            Fetch<D20>(db, true, ObjectType.File, downloadOptions, report);

            // Build runs only after every fetch, since it reads the save paths and temp files
            // those downloads set.
            var result = Build(db);
            CopyWriter.Page(result, report);
            CopyWriter.Link(result, report);
            CopyWriter.Script(result, report);
            CopyWriter.Picture(result, report);
            CopyWriter.BgImg(result, report);
            CopyWriter.Font(result, report);
            CopyWriter.Flash(result, report);
            CopyWriter.File(result, report);
            // The final save folder is printed and 0 returned.
            Console.WriteLine(SavePaths.GetSaveDirPath());
            return 0;
        }

        private static int PrintUsage()
        {
            Console.WriteLine(Usage);
            return 1;
        }

        /// <summary>
        /// 每个地址下载一次
        /// </summary>
        private static void Fetch<T>(UrlDa db, bool keep, ObjectType type, DownloadOptions downloadOptions, Action<ProgressMessage> report) where T : ResultItem
        {
            // With the kind switched off nothing is downloaded and the stored rows stay as they
            // are.
            if (!keep) { return; }
            // Only one row per URL is downloaded, and only those rows are written back by Updates.
            var items = Once(db.GetList<T>());
            Downloader.Download(items, downloadOptions, report, type);
            db.Updates(items);
        }

        /// <summary>
        /// 每个地址一项, 已下载的优先
        /// </summary>
        private static List<T> Once<T>(List<T> items) where T : ResultItem
        {
            // Rows without a URL are dropped. OrderBy on FilePath == null puts false (has a save
            // path) before true and ToDict keeps the first row per URL: rows A (a.css, no
            // FilePath) and B (a.css, "css/") give only B.
            return items.Where(p => p.ObjectUrl != null).OrderBy(p => p.FilePath == null).ToDict(p => p.ObjectUrl, p => p).Values.ToList();
        }

        /// <summary>
        /// 脚本中的字符串 (按脚本地址解析) 对应的保存路径
        /// </summary>
        private static List<ScriptLink> Links(D11 script, List<string> strings, Func<string, string> saved)
        {
            // Strings are resolved against the script's own URL, not the page's; one that cannot
            // be resolved is looked up as "", and entries whose lookup gives null are dropped.
            var uri = Obe.ToUri(script.ObjectUrl);
            return strings.Select(p => new ScriptLink { Link = p, JsUrl = script.ObjectUrl, Path = saved(uri.ToAbsoluteUrl(p) ?? "") }).Where(p => p.Path != null).ToList();
        }

        private static ParseResult Build(UrlDa db)
        {
            // Pages are kept as stored; the other kinds are cut to one row per URL as in Fetch.
            var result = new ParseResult
            {
                Pages = db.GetList<D6>(),
                Sheets = Once(db.GetList<D9>()),
                Scripts = Once(db.GetList<D11>()),
                Pictures = Once(db.GetList<D17>()),
                BgImgs = Once(db.GetList<D13>()),
                Fonts = Once(db.GetList<D19>()),
                Flashes = Once(db.GetList<D15>()),
                Files = Once(db.GetList<D20>())
            };
            var dict = result.Maps;
            // Only pages with a save path are mapped, to path plus file name; a repeated URL keeps
            // its first row.
            dict.PagesByUrl = result.Pages.Where(p => p.FilePath != null).ToDict(p => p.ObjectUrl, p => p.FilePath + p.FileName);
            dict.SheetsByUrl = result.Sheets.ToDict(p => p.ObjectUrl, p => p);
            dict.ScriptsByUrl = result.Scripts.ToDict(p => p.ObjectUrl, p => p);
            dict.PicturesByUrl = result.Pictures.ToDict(p => p.ObjectUrl, p => p);
            dict.BgImgsByUrl = result.BgImgs.ToDict(p => p.ObjectUrl, p => p);
            dict.FontsByUrl = result.Fonts.ToDict(p => p.ObjectUrl, p => p);
            dict.FlashesByUrl = result.Flashes.ToDict(p => p.ObjectUrl, p => p);
            dict.FilesByUrl = result.Files.ToDict(p => p.ObjectUrl, p => p);

            // Only scripts with a save path whose temp file is still on disk are scanned.
            foreach (var script in result.Scripts.Where(p => p.FilePath != null && File.Exists(RunSettings.TempRoot + p.TempFilePath + p.TempFileName)))
            {
                var jdl = ScriptParser.GetStrings(FileTextReader.ReadAllTextDetected(RunSettings.TempRoot + script.TempFilePath + script.TempFileName, Encoding.UTF8));
                // These maps are keyed by the raw string, so a string found in two scripts keeps
                // the later script's entry; page links are appended instead and may repeat.
                Links(script, jdl.Js, u => MatchedLinkWriter.Saved(dict.ScriptsByUrl, u)).ForEach(p => dict.ScriptLinks[p.Link] = p);
                Links(script, jdl.Picture, u => MatchedLinkWriter.Saved(dict.PicturesByUrl, u)).ForEach(p => dict.PictureLinks[p.Link] = p);
                Links(script, jdl.Css, u => MatchedLinkWriter.Saved(dict.SheetsByUrl, u)).ForEach(p => dict.CssLinks[p.Link] = p);
                result.ScriptPageLinks.AddRange(Links(script, jdl.Page, u => dict.PagesByUrl.GetValueOrDefault(u)));
            }

            return result;
        }
    }
}
