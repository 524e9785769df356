/*
 * Builds names for output folders: it cleans a domain, prefixes it by run mode, and picks a save
 * or temp directory that does not clash with existing ones. GetSaveDirectory records its chosen
 * name in a marker file under RunSettings.TempRoot, so a later run with
 * CacheOptions.ContinueLastRun can reuse the same folder. Both directory methods read
 * RunSettings.Mode and the RunSettings roots, so those must be set first.
 */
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
            // Null or whitespace yields an empty string instead of reaching the regex.
            if (domain.IsWhiteSpace()) { return ""; }
            // Trimming after the replacement removes spaces and line breaks left at the edges.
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
            // Each listed mode maps to its own prefix, and any other mode falls to
            // FileNamePrefixes.Bi.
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

            // For prefix P and domain "a.com" the result is "P_a.com", with the domain first
            // passed through ToExcludeInvalidCharacters.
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
            var saveDirFile = string.Format(StringResources.Text71, RunSettings.TempRoot, AppState.TempSaveDir);
            // Makes sure the marker file's folder exists before the file is checked or written.
            DwrUtility.ObjectExt.CreateDirByFilePath(saveDirFile);
            // The previous name is reused only when continuing is enabled and the folder it names
            // still exists; otherwise a fresh name is picked below.
            if (CacheOptions.ContinueLastRun && File.Exists(saveDirFile))
            {
                id = File.ReadAllText(saveDirFile, System.Text.Encoding.UTF8);
                if (Directory.Exists(RunSettings.SaveRoot.Tes() + Path.DirectorySeparatorChar + id)) { return id; }
            }

            var index = 1;
            var name = RunSettings.SaveRoot.Tes() + Path.DirectorySeparatorChar + dir;
            // Probes dir, dir_2, dir_3 and so on until one does not exist; the unsuffixed name
            // counts as index 1, so the first suffix used is _2.
            while (Directory.Exists(name))
            {
                index++;
                name = $"{RunSettings.SaveRoot.Tes()}{Path.DirectorySeparatorChar}{dir}_{index}";
            }

            id = index == 1 ? dir : $"{dir}_{index}";
            // The old marker is removed before the new id is written, so the file holds the latest
            // chosen name.
            if (File.Exists(saveDirFile)) { FileHelper.DeleteFile(saveDirFile, true); }
            File.WriteAllText(saveDirFile, id, System.Text.Encoding.UTF8);
            return id;
        }


        /// <summary>
        /// 保存路径
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        internal static string GetTargetDirectory(string dir)
        {
            // Shared relative path returned as is by most modes.
            var fixedDir = $"{TextTable.TextOmega}{Path.DirectorySeparatorChar}{PathParts.Fp}{dir}";
            var target = string.Empty;
            switch (RunSettings.Mode)
            {
                case ProcessType.Fi:
                case ProcessType.Fk:
                case ProcessType.Fc:
                case ProcessType.Fl:
                case ProcessType.Fm:
                case ProcessType.Fo:
                    target = fixedDir; break;
                case ProcessType.Fj:
                    // Unlike GetSaveDirectory, probing starts at _1 and checks existence under
                    // RunSettings.TempRoot while the returned path leaves that root off; if _1 and
                    // _2 exist, fixedDir + "_3" is returned.
                    var index = 1;
                    var name = $"{RunSettings.TempRoot}{fixedDir}_{index}";
                    while (Directory.Exists(name))
                    {
                        index++;
                        name = $"{RunSettings.TempRoot}{fixedDir}_{index}";
                    }
                    target = $"{fixedDir}_{index}";
                    break;
                // Any other mode gets a random name of 32 hex digits with no dashes, new on every
                // call.
                default: target = Guid.NewGuid().ToString("N"); break;
            }

            return target;
        }
    }
}
