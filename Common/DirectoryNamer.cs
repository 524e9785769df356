using System;
using System.IO;
using System.Text.RegularExpressions;
using DwrUtility;
using Tool.Models;

namespace Tool.Common
{
    internal class DirectoryNamer
    {
        private static readonly Regex CleanRegex = new Regex(StringTable.TextValue007, MatchOptions.IgnoreCaseRegex);

        /// <summary>
        /// 内容部替换
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        internal static string CleanDomain(string domain)
        {
            if (domain.IsWhiteSpace()) { return ""; }
            return CleanRegex.Replace(domain, "").Trim(' ', '\r', '\n');
        }


        /// <summary>
        /// 变更第一段名字
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        internal static string BuildFileName(string domain)
        {
            var dir = string.Empty;
            switch (RunSettings.Mode)
            {
                case ProcessType.Fi: dir = FileNamePrefixes.Ee; break;
                case ProcessType.Fj: dir = FileNamePrefixes.Py; break;
                case ProcessType.Fk: dir = TextTable.TextEta; break;
                case ProcessType.Fc: dir = TextTable.TextTheta; break;
                case ProcessType.Fl: dir = ResourceStrings.LazyText030; break;
                case ProcessType.Fm: dir = ResourceStrings.LazyText033; break;
                case ProcessType.Fo: dir = ResourceStrings.LazyText067; break;
                default: dir = FileNamePrefixes.Bi; break;
            }

            return dir + "_" + domain.ToExcludeInvalidCharacters();
        }


        /// <summary>
        /// 站点目录
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        internal static string GetSaveDirectory(string dir)
        {
            var id = string.Empty;
            //固定目录
            var f = string.Format(StringResources.Text71, RunSettings.TempRoot, AppState.TempSaveDir);
            DwrUtility.ObjectExt.CreateDirByFilePath(f);
            if (CacheOptions.ContinueLastRun && File.Exists(f))
            {
                id = File.ReadAllText(f, System.Text.Encoding.UTF8);
                if (Directory.Exists(RunSettings.SaveRoot.Tes() + Path.DirectorySeparatorChar + id)) { return id; }
            }

            var index = 1;
            var name = RunSettings.SaveRoot.Tes() + Path.DirectorySeparatorChar + dir;
            while (Directory.Exists(name))
            {
                index++;
                name = $"{RunSettings.SaveRoot.Tes()}{Path.DirectorySeparatorChar}{dir}_{index}";
            }

            id = index == 1 ? dir : $"{dir}_{index}";
            if (File.Exists(f)) { FileHelper.DeleteFile(f, true); }
            File.WriteAllText(f, id, System.Text.Encoding.UTF8);
            return id;
        }


        /// <summary>
        /// 保存路径
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        internal static string GetTargetDirectory(string dir)
        {
            var dir1 = $"{TextTable.TextOmega}{Path.DirectorySeparatorChar}{PathParts.Fp}{dir}";
            var dir2 = string.Empty;
            switch (RunSettings.Mode)
            {
                case ProcessType.Fi:
                case ProcessType.Fk:
                case ProcessType.Fc:
                case ProcessType.Fl:
                case ProcessType.Fm:
                case ProcessType.Fo:
                    dir2 = dir1; break;
                case ProcessType.Fj:
                    var index = 1;
                    var name = $"{RunSettings.TempRoot}{dir1}_{index}";
                    while (Directory.Exists(name))
                    {
                        index++;
                        name = $"{RunSettings.TempRoot}{dir1}_{index}";
                    }
                    dir2 = $"{dir1}_{index}";
                    break;
                default: dir2 = Guid.NewGuid().ToString("N"); break;
            }

            return dir2;
        }
    }
}
