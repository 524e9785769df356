// Stand-in for the DwrUtility library (string and file extensions), written from its callers in this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DwrUtility
{
    internal static class ObjectExt
    {
        private const string InvalidCharacters = "\\/:*?\"<>|";

        internal static bool IsWhiteSpace(this string s) => string.IsNullOrWhiteSpace(s);

        internal static bool IsContain(this string s, string value) => s != null && value != null && s.IndexOf(value, StringComparison.OrdinalIgnoreCase) > -1;

        internal static bool IsStartsWith(this string s, string value) => s != null && value != null && s.StartsWith(value, StringComparison.OrdinalIgnoreCase);

        internal static bool IsContains(this IEnumerable<string> list, string value) => list != null && value != null && list.Contains(value, StringComparer.OrdinalIgnoreCase);

        internal static bool IsHttpUrl(this string s) => s.IsStartsWith("http://") || s.IsStartsWith("https://");

        internal static Uri ToUri(this string s) => Uri.TryCreate(s, UriKind.Absolute, out var uri) && !uri.IsFile ? uri : null;

        internal static string Tes(this string s) => s?.TrimEnd('/', '\\');

        internal static string ToExcludeInvalidCharacters(this string s) => s == null ? null : new string(s.Where(c => !char.IsControl(c) && InvalidCharacters.IndexOf(c) < 0).ToArray());

        internal static string GetUrlExtension(this string url)
        {
            if (url.IsWhiteSpace()) { return null; }
            var path = url.ToUri()?.AbsolutePath ?? url.Split('?', '#')[0];
            var extension = Path.GetExtension(path);
            return extension.Length > 1 ? extension.Substring(1) : null;
        }

        internal static string ReadText(this string path) => File.ReadAllText(path);

        internal static void CreateDirByFilePath(this string path)
        {
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir)) { Directory.CreateDirectory(dir); }
        }
    }
}
