/*
 * Works out where each downloaded object is saved inside the save folder. The URL path becomes
 * directories and a file name, adjusted for off-site hosts, query strings and HTML pages, and the
 * result is stored on the item for the writers to join by plain concatenation.
 */
using System;
using System.IO;
using System.Linq;
using DwrUtility;
using Tool.Models;

namespace Tool.Common
{
    /// <summary>
    /// 保存路径
    /// </summary>
    internal class SavePaths
    {
        /// <summary>
        /// Ends with a slash, so FilePath and FileName can be appended directly.
        /// </summary>
        internal static string GetSaveDirPath() => RunSettings.SaveRoot + AppState.SaveDir + "/";

        /// <summary>
        /// 链接的锚点
        /// </summary>
        internal static string GetFragment(string link)
        {
            // No '#' yields "", so callers can append the result unconditionally; "a.html#top"
            // gives "#top".
            var index = link?.IndexOf('#') ?? -1;
            return index > -1 ? link.Substring(index) : "";
        }

        /// <summary>
        /// 下载对象在保存目录中的位置
        /// </summary>
        internal static void SetSavePlace(ResultItem item, ObjectType type)
        {
            var uri = item.ObjectUrl.ToUri();
            // Each path segment is URL-decoded and stripped of characters not allowed in file
            // names; the last segment is empty for URLs ending in '/'.
            var parts = uri.AbsolutePath.Split('/').Select(Uri.UnescapeDataString).Select(p => p.ToExcludeInvalidCharacters()).ToList();
            var name = parts.Last();
            var entries = AppState.ParsedEntries;
            // Empty segments are dropped, and a segment equal to an AppState.ParsedEntries key,
            // ignoring case, is replaced by that entry's value.
            var dirs = parts.Take(parts.Count - 1).Where(p => p.Length > 0)
                .Select(p => entries?.FirstOrDefault(e => e.Key.IsEqual(p))?.Value ?? p).ToList();
            // Objects from hosts outside the crawled set get a leading folder named after their
            // host, keeping them apart from on-site paths.
            if (!AppState.HostSet.Contains(uri.Host)) { dirs.Insert(0, uri.Host.ToExcludeInvalidCharacters()); }

            if (name.Length == 0) { name = "index.html"; }
            var extension = Path.GetExtension(name);
            // Length above 1 skips an empty or lone "?"; otherwise the first 8 characters of the
            // query's MD5 go into the name, so a.php?id=1 and a.php?id=2 save to different files.
            if (uri.Query.Length > 1)
            {
                name = Path.GetFileNameWithoutExtension(name) + "_" + EncryptionHelper.Md5Encrypt(uri.Query).Substring(0, 8) + extension;
            }

            // An HTML page without an .html or .htm extension gets .html appended, e.g. a.php
            // becomes a.php.html.
            if (type == ObjectType.Page && item.ContentType.IsContain("html") && !extension.IsEqual(".html") && !extension.IsEqual(".htm"))
            {
                name += ".html";
            }

            // FilePath is "" at the save root and otherwise ends with '/'.
            item.FilePath = dirs.Count == 0 ? "" : string.Join("/", dirs) + "/";
            item.FileName = name;
            item.FileExtensionName = Path.GetExtension(name);
        }
    }
}
