/*
 * Shared helpers for the copy pipeline: URL parsing and absolutising, reading cached pages and
 * stylesheets from the temp folder, and a placeholder scheme. Rewriters call AddMap to put a
 * unique token in place of a new value, so later regex passes over the text cannot alter it;
 * ReplaceBack then puts every recorded value back at the end. RelativePath turns two save-relative
 * paths into a link from one saved file to the other.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using DwrRestSharp.HtmlSheet;
using DwrUtility;
using ExCSS;
using HtmlAgilityPack;
using Tool.Models;

namespace Tool.Common
{
    /// <summary>
    /// 通用方法
    /// </summary>
    internal static class Obe
    {
        /// <summary>
        /// A URL whose extension, compared ignoring case, is in this list makes IsFileByUrl return
        /// true.
        /// </summary>
        private static readonly string[] FileExtensions = { "zip", "rar", "7z", "pdf", "doc", "docx", "xls", "xlsx", "ppt", "pptx", "exe", "apk", "mp3", "mp4" };

        private static readonly string[] LinkPrefixes = { "mailto:", "tel:", "javascript:", "#" };

        private static readonly Regex CssLink = new Regex(@"(url\(\s*[""']?)([^""')]+?)([""']?\s*\))|(@import\s+[""'])([^""']+)([""'])", RegexOptions.IgnoreCase);

        /// <summary>
        /// 进度信息
        /// </summary>
        internal static void Report(Action<ProgressMessage> report, string text) => report?.Invoke(new ProgressMessage { Message = text });

        /// <summary>
        /// 类型名称
        /// </summary>
        internal static string ToTypeName(ObjectType type)
        {
            // Any type not listed, including ObjectType.File, gets the default label.
            switch (type)
            {
                case ObjectType.Page: return "页面";
                case ObjectType.Link: return "样式表";
                case ObjectType.Script: return "脚本";
                case ObjectType.Picture: return "图片";
                case ObjectType.BgImg: return "背景图片";
                case ObjectType.Font: return "字体";
                case ObjectType.Flash: return "Flash";
                default: return "文件";
            }
        }

        /// <summary>
        /// 按 SQL Server 的顺序比较 GUID
        /// </summary>
        internal static SqlGuid ToSqlGui(this Guid id) => new SqlGuid(id);

        /// <summary>
        /// 忽略大小写比较
        /// </summary>
        internal static bool IsEqual(this string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// 相对地址转绝对地址
        /// </summary>
        internal static bool TryParseUri(Uri baseUri, string value, out Uri uri)
        {
            uri = null;
            if (value == null) { return false; }
            return baseUri == null ? Uri.TryCreate(value, UriKind.Absolute, out uri) : Uri.TryCreate(baseUri, value, out uri);
        }

        internal static Uri ToUri(string url) => url.ToUri();

        /// <summary>
        /// 跳转后的地址, 没有时用原地址
        /// </summary>
        internal static Uri ToBothUri(this string resUrl, string objectUrl) => resUrl.ToUri() ?? objectUrl.ToUri();

        /// <summary>
        /// 绝对地址 (http/https, 去掉锚点)
        /// </summary>
        internal static string ToAbsoluteUrl(this Uri uri, string href)
        {
            if (href.IsWhiteSpace() || !TryParseUri(uri, href.Trim(), out var u)) { return null; }
            if (u.Scheme != Uri.UriSchemeHttp && u.Scheme != Uri.UriSchemeHttps) { return null; }
            return u.GetLeftPart(UriPartial.Query);
        }

        /// <summary>
        /// 解码并去掉引号和空白
        /// </summary>
        internal static string CleanValue(this string s) => WebUtility.HtmlDecode(s ?? "").Trim().Trim('"', '\'').Trim();

        internal static bool IsDomainUrl(this string url)
        {
            var uri = url.ToUri();
            // A URL that does not parse returns false; otherwise only hosts in AppState.HostSet
            // count.
            return uri != null && AppState.HostSet.Contains(uri.Host);
        }

        internal static bool IsFileByUrl(this string url) => FileExtensions.Contains(url.GetUrlExtension(), MatchOptions.IgnoreCase);

        internal static bool IsBase64Img(this string s) => s != null && s.Trim().IsStartsWith("data:image");

        /// <summary>
        /// Only values that start with one of LinkPrefixes after trimming, e.g. "  #top" or
        /// "mailto:x", count as non-links; null returns false.
        /// </summary>
        internal static bool IsNotLink(string s) => s != null && LinkPrefixes.Any(p => s.Trim().IsStartsWith(p));

        internal static HtmlDocument AsHtmlDocument(string html)
        {
            // Null input gives a null document, which callers check before use.
            if (html == null) { return null; }
            var doc = new HtmlDocument();
            doc.LoadHtml(html);
            return doc;
        }

        /// <summary>
        /// Null css parses as an empty stylesheet instead of throwing.
        /// </summary>
        internal static Stylesheet AsStyleSheet(string css) => new StylesheetParser().Parse(css ?? "");

        /// <summary>
        /// 读取页面 (按页面声明的编码)
        /// </summary>
        internal static string ReadHtml(ISavedObject obj)
        {
            var path = RunSettings.TempRoot + obj.TempFilePath + obj.TempFileName;
            // A missing cache file yields an empty string rather than an exception.
            if (!File.Exists(path)) { return ""; }
            var bytes = File.ReadAllBytes(path);
            // The bytes are decoded as UTF-8 first only to read the charset the page declares;
            // another declared encoding decodes the same bytes again.
            var html = Encoding.UTF8.GetString(bytes);
            var name = HtmlSheetExtension.GetEncodingByHtml(html);
            // The UTF-8 path strips a leading byte-order mark character.
            if (name == null || name.IsEqual("utf-8")) { return html.TrimStart('\uFEFF'); }
            // An encoding name the runtime does not know throws ArgumentException, and the UTF-8
            // text is kept instead.
            try { return Encoding.GetEncoding(name).GetString(bytes); }
            catch (ArgumentException) { return html; }
        }

        /// <summary>
        /// 读取样式表
        /// </summary>
        internal static string ReadSheet(D9 obj)
        {
            var path = RunSettings.TempRoot + obj.TempFilePath + obj.TempFileName;
            return File.Exists(path) ? FileTextReader.ReadAllTextDetected(path, Encoding.UTF8) : "";
        }

        internal static void CreateDirectory(string path) => Directory.CreateDirectory(path);

        /// <summary>
        /// 记录替换值, 返回占位符
        /// </summary>
        internal static string AddMap(string value, List<MapEntry> mums)
        {
            // The N format gives 32 hex digits with no dashes, so each token is unique in the text
            // and holds only letters, digits and hyphens.
            var placeholder = $"tool-map-{Guid.NewGuid():N}";
            mums.Add(new MapEntry { Value = value, Placeholder = placeholder });
            return placeholder;
        }

        /// <summary>
        /// 占位符还原
        /// </summary>
        internal static string ReplaceBack(MappedText muc) => muc.Entries.Aggregate(muc.Html, (html, m) => html.Replace(m.Placeholder, m.Value));

        /// <summary>
        /// 替换样式中的 url() 和 @import
        /// </summary>
        internal static MappedText ReplaceLinkCss(string text, List<CssReplacement> reps)
        {
            // Null text is treated as empty; replacements collect in muc.Entries.
            var muc = new MappedText { Html = text ?? "" };
            muc.Html = CssLink.Replace(muc.Html, m =>
            {
                // Group 2 succeeds only in the url() branch, so i is 1 there and 4 for @import;
                // groups i and i+2 are the surrounding text kept verbatim.
                var i = m.Groups[2].Success ? 1 : 4;
                // Only an exact match on the trimmed href is replaced and the first matching entry
                // wins; unmatched links are returned as they were.
                var rep = reps.FirstOrDefault(r => r.Href == m.Groups[i + 1].Value.Trim());
                return rep == null ? m.Value : m.Groups[i].Value + AddMap(rep.Link, muc.Entries) + m.Groups[i + 2].Value;
            });
            return muc;
        }

        /// <summary>
        /// 两个保存路径之间的相对路径
        /// </summary>
        internal static string RelativePath(string fromFile, string toFile)
        {
            var from = fromFile.Split('/');
            var to = toFile.Split('/');
            var same = 0;
            while (same < from.Length - 1 && same < to.Length - 1 && from[same] == to[same]) { same++; }
            // Example: from a/b/p.html to a/c/x.css gives same 1 and one "../", so "../c/x.css";
            // from a/p.html to a/q.html gives "q.html".
            return string.Concat(Enumerable.Repeat("../", from.Length - 1 - same)) + string.Join("/", to.Skip(same));
        }
    }
}
