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
            string save = null;
            var urls = new List<Uri>();
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "-c") { CacheOptions.G = true; }
                else if (args[i] == "-m")
                {
                    if (i + 1 == args.Length || !Enum.TryParse(args[++i], true, out ProcessType mode) || !Enum.IsDefined(mode)) { return PrintUsage(); }
                    E.G9 = mode;
                }
                else if (save == null) { save = args[i]; }
                else if (args[i].IsHttpUrl() && args[i].ToUri() != null) { urls.Add(args[i].ToUri()); }
                else { return PrintUsage(); }
            }

            if (save == null || urls.Count == 0) { return PrintUsage(); }

            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Action<D22> report = d => Console.WriteLine(d.Message);
            var dym = new Dym();

            E.D4 = Path.GetFullPath(save).Tes() + "/";
            Directory.CreateDirectory(E.D4);
            E.D5 = E.D6 = AppContext.BaseDirectory;
            AppState.Hosts = urls.Select(p => p.Host).Distinct().ToList();
            AppState.HostSet.UnionWith(AppState.Hosts);

            var name = DirectoryNamer.BuildFileName(urls[0].Host);
            AppState.TempSaveDir = DirectoryNamer.GetTargetDirectory(name);
            if (!CacheOptions.G && Directory.Exists(E.D5 + AppState.TempSaveDir)) { Directory.Delete(E.D5 + AppState.TempSaveDir, true); }
            AppState.SaveDir = DirectoryNamer.GetSaveDirectory(name);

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
            Cuh.A(pages, dym, report, Tem.Page);
            pages.ForEach(p => p.FileCustomType = (int)(p.ContentType.IsContain("html") ? Vl.Paa : Vl.Sc));
            new DtDa().InsertBulk(pages);

            Elh.A(dym, report);

            var db = new DuDa();
            var kinds = ThemeSettingsHolder.Settings;
            Fetch<D9>(db, kinds.A2, Tem.Link, dym, report);
            Fetch<D11>(db, kinds.A3, Tem.Script, dym, report);
            Fetch<D13>(db, kinds.A1, Tem.BgImg, dym, report);
            Fetch<D19>(db, kinds.A4, Tem.Font, dym, report);
            Fetch<D15>(db, kinds.A5, Tem.Flash, dym, report);
            Fetch<D17>(db, kinds.A6, Tem.Picture, dym, report);
            Fetch<D20>(db, true, Tem.File, dym, report);

            var d1 = Build(db);
            Ccm.Page(d1, report);
            Ccm.Link(d1, report);
            Ccm.Script(d1, report);
            Ccm.Picture(d1, report);
            Ccm.BgImg(d1, report);
            Ccm.Font(d1, report);
            Ccm.Flash(d1, report);
            Ccm.File(d1, report);
            Console.WriteLine(Mes.GetSaveDirPath());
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
        private static void Fetch<T>(DuDa db, bool keep, Tem type, Dym dym, Action<D22> report) where T : ResultItem
        {
            if (!keep) { return; }
            var items = Once(db.GetList<T>());
            Cuh.A(items, dym, report, type);
            db.Updates(items);
        }

        /// <summary>
        /// 每个地址一项, 已下载的优先
        /// </summary>
        private static List<T> Once<T>(List<T> items) where T : ResultItem
        {
            return items.Where(p => p.ObjectUrl != null).OrderBy(p => p.FilePath == null).ToDict(p => p.ObjectUrl, p => p).Values.ToList();
        }

        /// <summary>
        /// 脚本中的字符串 (按脚本地址解析) 对应的保存路径
        /// </summary>
        private static List<Djs> Links(D11 script, List<string> strings, Func<string, string> saved)
        {
            var uri = Obe.ToUr(script.ObjectUrl);
            return strings.Select(p => new Djs { Link = p, JsUrl = script.ObjectUrl, Path = saved(uri.Tru(p) ?? "") }).Where(p => p.Path != null).ToList();
        }

        private static D1 Build(DuDa db)
        {
            var d1 = new D1
            {
                A8 = db.GetList<D6>(),
                A9 = Once(db.GetList<D9>()),
                A10 = Once(db.GetList<D11>()),
                A11 = Once(db.GetList<D17>()),
                A12 = Once(db.GetList<D13>()),
                A13 = Once(db.GetList<D19>()),
                A14 = Once(db.GetList<D15>()),
                A15 = Once(db.GetList<D20>())
            };
            var dict = d1.Dict;
            dict.A8ObjectUrl = d1.A8.Where(p => p.FilePath != null).ToDict(p => p.ObjectUrl, p => p.FilePath + p.FileName);
            dict.A9ObjectUrl = d1.A9.ToDict(p => p.ObjectUrl, p => p);
            dict.A10ObjectUrl = d1.A10.ToDict(p => p.ObjectUrl, p => p);
            dict.A11ObjectUrl = d1.A11.ToDict(p => p.ObjectUrl, p => p);
            dict.A12ObjectUrl = d1.A12.ToDict(p => p.ObjectUrl, p => p);
            dict.A13ObjectUrl = d1.A13.ToDict(p => p.ObjectUrl, p => p);
            dict.A14ObjectUrl = d1.A14.ToDict(p => p.ObjectUrl, p => p);
            dict.A15ObjectUrl = d1.A15.ToDict(p => p.ObjectUrl, p => p);

            foreach (var script in d1.A10.Where(p => p.FilePath != null && File.Exists(E.D5 + p.TempFilePath + p.TempFileName)))
            {
                var jdl = Fjs.Gu(FileTextReader.ReadAllTextDetected(E.D5 + script.TempFilePath + script.TempFileName, Encoding.UTF8));
                Links(script, jdl.Js, u => Ccml.Saved(dict.A10ObjectUrl, u)).ForEach(p => dict.DjsLink[p.Link] = p);
                Links(script, jdl.Picture, u => Ccml.Saved(dict.A11ObjectUrl, u)).ForEach(p => dict.DpicLink[p.Link] = p);
                Links(script, jdl.Css, u => Ccml.Saved(dict.A9ObjectUrl, u)).ForEach(p => dict.DcssLink[p.Link] = p);
                d1.Dpage.AddRange(Links(script, jdl.Page, u => dict.A8ObjectUrl.GetValueOrDefault(u)));
            }

            return d1;
        }
    }
}
