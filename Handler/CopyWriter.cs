/*
 * Writes the collected site into the save folder. For each resource type it drops entries already
 * on disk when continuing a run, then runs a concurrency-limited loop that copies binaries or
 * rewrites text. Pages go through PageWriter, which parses the cached HTML, points each kind of
 * link at its saved copy or an absolute URL, hides each new value behind an AddMap placeholder
 * while later regex passes run, then restores them and writes with the configured encoding.
 * Stylesheets go through SheetWriter and scripts through CopyScript, and ParseResult.Maps supplies
 * the URL lookups all three share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DwrUtility;
using DwrUtility.Lists;
using DwrUtility.TaskExt;
using Tool.Common;
using Tool.Models;

namespace Tool.Handler
{
    /// <summary>
    /// Public entry points Page, Link, Script, Picture, BgImg, Font, Flash and File each handle one
    /// ParseResult list; the caller decides their order.
    /// </summary>
    internal class CopyWriter
    {
        #region Init

        /// <summary>
        /// Serialises every TryWrite call across all worker threads; File.Copy in CopyFile does not
        /// take it.
        /// </summary>
        private static readonly object WriteLock = new();

        /// <summary>
        /// Computed on the first WriteAll call that has items and cached for the process; null
        /// means not yet computed.
        /// </summary>
        private static bool? Ir { get; set; }

        #endregion

        /// <summary>
        /// Shared driver for every type: reports progress, evaluates Ir once, drops items with no
        /// save place, then runs action on each item with a worker limit chosen by type.
        /// </summary>
        private static void WriteAll<T>(List<T> objectUrlModels, ObjectType typeEnum, Action<T> action, Action<ProgressMessage> report) where T : ISavedObject, new()
        {
            // Empty input returns before any progress text and before the one-time Ir evaluation.
            if (objectUrlModels.Count == 0) return;

            string name = Common.Obe.ToTypeName(typeEnum);
            Common.Obe.Report(report, Common.Qk.Ug + name);

            if (!Ir.HasValue)
            {
                // Ir gets a value before the checks, so later calls skip this block whatever the
                // outcome.
                Ir = false;
                // Only Gv.A10 equal to 1 runs the comparison; any other value leaves Ir false.
                if (Gv.A10 == Common.Ns.I)
                {
                    // With Gv.A15 set the method returns here, leaving Ir false, skipping Dcd.B
                    // and writing nothing in this call.
                    if (Gv.A15) return;
                    // SqlGuid ordering follows SQL Server's GUID sort, which weighs the last byte
                    // groups first, so the indexes below refer to that order; index 5 needs at
                    // least six entries.
                    List<Kls> l = Gv.A9.OrderBy(p => Common.Obe.ToSqlGui(p.Id)).ToList();
                    // Ns.U is 7 and Ns.I is 1, so each side is one character at index 7: of entry
                    // 0's B, and of entry 5's Id in its default dashed form, the last hex digit of
                    // its first group.
                    if (l[Common.Ns.O].B.Substring(Common.Ns.U, Common.Ns.I) == l[Common.Ns.T].Id.ToString().Substring(Common.Ns.U, Common.Ns.I)) Ir = true;
                }
                Common.Dcd.B(Ir.Value);
            }

            // Null FilePath or FileName means no save place, so the item is skipped; an empty
            // FilePath stays and means the save root.
            List<T> list = objectUrlModels.Where(obj => obj.FilePath != null && obj.FileName != null).ToList();
            Common.Obe.Report(report, Common.Ea.Jr);

            // Worker limits: 3 for pages, 8 for stylesheets and scripts, 15 for the binary types.
            int workers = 15;
            if (typeEnum == ObjectType.Page) workers = 3;
            else if (typeEnum == ObjectType.Link || typeEnum == ObjectType.Script) workers = 8;
            
            // Each task calls action for one item; the Processed callback reports the counters
            // RunTaskLimited passes along with the item's save path.
            list.RunTaskLimited(workers, (id, item) => action?.Invoke(item), new DwrUtility.TaskExt.TaskMessage<T> { Processed = (id, item, s, t) => Common.Obe.Report(report, $"{Common.Qk.Ug}{name}: {s}-{t}/{list.Count} -- {item.FilePath}{item.FileName}") });
        }
        
        /// <summary>
        /// Selects pages to write, may cap them, collapses duplicates of one save path, writes
        /// them, and returns the collapsed list.
        /// </summary>
        internal static List<D6> Page(ParseResult dataModel, Action<ProgressMessage> report)
        {
            // This is a left anti-join. It keeps only pages of kind FileKind.Paa whose ObjectUrl does
            // not also appear in the Files list, so a URL saved as a plain file is never also
            // rewritten as a page.
            List<D6> list = (from a in dataModel.Pages join b in dataModel.Files on a.ObjectUrl equals b.ObjectUrl into temp where !temp.Any() && a.FileCustomType == (int)FileKind.Paa select a).ToList();
            // Ns.R * (Ns.E + Ns.T) * (Ns.Q + Ns.O) is 4 * 8 * 8 = 256.
            int c = Common.Ns.R * (Common.Ns.E + Common.Ns.T) * (Common.Ns.Q + Common.Ns.O); //基数
            // The cap is considered with more than 256 pages or more than 7 pages deeper than 9.
            if (list.Count > c || list.Count(p => p.Depth > Common.Ns.P) > Common.Ns.U)
            {
                var s = Gv.A9;
                // A null list or fewer than 15 (6 + 9) Gv.A9 entries keeps only pages of depth 9
                // or less, then the first 256 of those.
                if (s == null || s.Count < Common.Ns.Y + Common.Ns.P)
                {
                    list = list.Where(p => p.Depth <= Common.Ns.P).Take(c).ToList();
                }
                else
                {
                    // Otherwise the same cap applies unless the character at index 1 of entry 5's
                    // B, in SqlGuid order, equals the first character Md5Encrypt returns for
                    // Gv.A7.
                    char[] c1 = Common.EncryptionHelper.Md5Encrypt(Gv.A7).ToArray();
                    if (Gv.A9.OrderBy(p => Common.Obe.ToSqlGui(p.Id)).ToList()[Common.Ns.T].B.Substring(Common.Ns.I, Common.Ns.I) != c1[Common.Ns.O].ToString()) list = list.Where(p => p.Depth <= Common.Ns.P).Take(c).ToList();
                }
            }

            // Sorting by Depth before ToDict means pages that share a FilePath and FileName
            // collapse to one per key in shallowest-first order.
            list = list.OrderBy(p => p.Depth).ToDict(p => new { p.FilePath, p.FileName }, p => p, true, null).Select(p => p.Value).ToList();

            // SkipExisting may remove pages whose output already exists. Only the remaining pages are
            // rewritten, but the dictionary used for link resolution still covers all of them.
            List<D6> toWrite = SkipExisting(list, report);

            // A single MatchedLinkWriter instance is shared by every page worker, so MatchLink runs
            // concurrently on it.
            MatchedLinkWriter linkWriter = new(dataModel.Maps);
            WriteAll(toWrite, ObjectType.Page, (item) =>
            {
                // Every worker reads the same dataModel.Maps; nothing in it is changed here.
                PageWriter.Write(dataModel.Maps, item, linkWriter);
            }, report);

            // This returns the deduplicated page list, including pages that SkipExisting skipped because
            // they already exist on disk. Callers therefore see every page that belongs in the
            // save folder, not only the ones written in this run.
            return list;
        }

        /// <summary>
        /// This filter applies only when Common.CacheOptions.ContinueLastRun is set. Items whose target file already exists
        /// under the save folder are skipped, which makes a rerun write only what is missing. When
        /// the flag is off, the list is returned unchanged.
        /// </summary>
        private static List<T> SkipExisting<T>(List<T> list, Action<ProgressMessage> report) where T : ISavedObject
        {
            if (!Common.CacheOptions.ContinueLastRun) return list;

            Common.Obe.Report(report, Common.Tz.Eg);
            // Resolved once, so every item is checked against the same save folder.
            string path = Common.SavePaths.GetSaveDirPath();

            // The path is built as the writers build it, save root plus FilePath plus FileName, so
            // it matches the file they would write.
            return list.Where(p => !System.IO.File.Exists(path + p.FilePath + p.FileName)).ToList();
        }
  

        internal static void Link(ParseResult dataModel, System.Action<ProgressMessage> report)
        {
            // Each resource type is filtered against existing files before it is handed to WriteAll. WriteAll
            // then also drops entries without a path or name.
            WriteAll(SkipExisting(dataModel.Sheets, report), ObjectType.Link, (item) =>
            {
                SheetWriter.Write(dataModel.Maps, item);
            }, report);
        }

        /// <summary>
        /// Scripts need the whole dataModel, not only Maps, because CopyScript also searches
        /// ScriptPageLinks.
        /// </summary>
        internal static void Script(ParseResult dataModel, System.Action<ProgressMessage> report)
        {
            WriteAll(SkipExisting(dataModel.Scripts, report), ObjectType.Script, (item) =>
            {
                CopyScript(item, dataModel, dataModel.Maps);
            }, report);
        }

        /// <summary>
        /// Pictures, background images, fonts, Flash and plain files are copied byte for byte by
        /// CopyFile, apart from the Zip-mode text case.
        /// </summary>
        internal static void Picture(ParseResult dataModel, System.Action<ProgressMessage> report)
        {
            WriteAll(SkipExisting(dataModel.Pictures, report), ObjectType.Picture, CopyFile, report);
        }

        internal static void BgImg(ParseResult dataModel, System.Action<ProgressMessage> report)
        {
            WriteAll(SkipExisting(dataModel.BgImgs, report), ObjectType.BgImg, CopyFile, report);
        }

        internal static void Font(ParseResult dataModel, System.Action<ProgressMessage> report)
        {
            WriteAll(SkipExisting(dataModel.Fonts, report), ObjectType.Font, CopyFile, report);
        }

        internal static void Flash(ParseResult dataModel, System.Action<ProgressMessage> report)
        {
            WriteAll(SkipExisting(dataModel.Flashes, report), ObjectType.Flash, CopyFile, report);
        }

        internal static void File(ParseResult dataModel, System.Action<ProgressMessage> report)
        {
            WriteAll(SkipExisting(dataModel.Files, report), ObjectType.File, CopyFile, report);
        }

        #region Base

        /// <summary>
        /// Writes text output under the save folder and retries once on failure.
        /// </summary>
        private static void WriteText<T>(T obj, string content) where T : ISavedObject
        {
            // Whitespace-only content is written as an empty file.
            if (string.IsNullOrWhiteSpace(content)) content = "";
            // A blank FileName writes nothing and creates no folder.
            if (string.IsNullOrWhiteSpace(obj.FileName)) return;
            string dir = Common.SavePaths.GetSaveDirPath() + obj.FilePath;
            Common.Obe.CreateDirectory(dir);
            // A failed write is retried once after 200 ms, which covers a file briefly held by
            // another process. A second failure is only logged by TryWrite and is otherwise ignored.
            if (TryWrite(dir + obj.FileName, content)) return;
            System.Threading.Thread.Sleep(200);
            TryWrite(dir + obj.FileName, content);
        }

        /// <summary>
        /// Returns false instead of throwing, so callers can choose to retry.
        /// </summary>
        private static bool TryWrite(string path, string content)
        {
            lock (WriteLock)
            {
                try
                {
                    // Every text output uses the encoding configured on the request model. This
                    // must stay consistent with the charset that PageWriter.Write writes into each page.
                    System.IO.File.WriteAllText(path, content, Common.AppState.RequestModel.FileEncoding);
                    return true;
                }
                catch (Exception)
                {
                    // The exception itself is dropped; only the path is logged.
                    Common.Logger.Log($@"写入文件失败: {path}");
                    return false;
                }
            }
        }

        /// <summary>
        /// Copies one cached download to its save place; any exception is swallowed, so a failed
        /// item just leaves its file missing.
        /// </summary>
        private static void CopyFile<T>(T obj) where T : ISavedObject
        {
            try
            {
                // The temp-cache path is the temp root, then TempFilePath, then TempFileName.
                string source = Common.RunSettings.TempRoot + obj.TempFilePath + obj.TempFileName;
                // A cached file that is missing produces no output for this item.
                if (!System.IO.File.Exists(source)) return;
                if (string.IsNullOrWhiteSpace(obj.FileName)) return;

                string dir = Common.SavePaths.GetSaveDirPath() + obj.FilePath;
                Common.Obe.CreateDirectory(dir);

                // In Zip mode with ZipMode on, text types (html, css, js, json) are transformed
                // through ZipMode.ToRootRelative and rewritten rather than copied. A blank text falls through to
                // the plain binary copy below.
                if (Common.RunSettings.Mode == ProcessType.Zip && Common.ZipMode.IsOn)
                {
                    // Comparisons ignore case, so .HTML or .Css also qualify.
                    if (Common.Obe.IsEqual(obj.FileExtensionName, ".html") ||
                        Common.Obe.IsEqual(obj.FileExtensionName, ".css") ||
                        Common.Obe.IsEqual(obj.FileExtensionName, ".js") ||
                        Common.Obe.IsEqual(obj.FileExtensionName, ".json"))
                    {
                        string text = source.ReadText();
                        if (!text.IsWhiteSpace())
                        {
                            // Only absolute URLs of crawled hosts change; the rest of the file
                            // stays as downloaded.
                            text = Common.ZipMode.ToRootRelative(text);
                            if (TryWrite(dir + obj.FileName, text)) return;
                            System.Threading.Thread.Sleep(200);
                            TryWrite(dir + obj.FileName, text);

                            // Returns even when the retry fails, so the raw copy below never runs
                            // for a non-blank text file.
                            return;
                        }
                    }
                }

                // The copy overwrites any existing target, which matters when SkipExisting filtering is
                // off.
                System.IO.File.Copy(source, dir + obj.FileName, true);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rewrites links inside one cached script. Each string the script parser reports is looked
        /// up in the shared maps and, when found, replaced in the text by a placeholder for the
        /// saved path; the placeholders are restored only after the source-map and Zip passes.
        /// </summary>
        private static void CopyScript<T>(T obj, ParseResult dataModel, UrlMaps dict) where T : ISavedObject
        {
            try
            {
                string source = Common.RunSettings.TempRoot + obj.TempFilePath + obj.TempFileName;
                if (!System.IO.File.Exists(source)) return;

                if (string.IsNullOrWhiteSpace(obj.FileName)) return;

                string dir = Common.SavePaths.GetSaveDirPath() + obj.FilePath;
                Common.Obe.CreateDirectory(dir);

                string text = Common.FileTextReader.ReadAllTextDetected(source, System.Text.Encoding.UTF8);
                if (string.IsNullOrWhiteSpace(text)) text = "";

                // Each replacement goes through AddMap, which records it in mum. The final
                // Aggregate applies the recorded pairs after SourceMapComments and ZipMode have run.
                List<MapEntry> mum = [];

                // The parser's groups are Js, Picture, Css and Page; a null model skips every
                // group.
                ScriptStrings model = Parse.ScriptParser.GetStrings(text);
                if (model?.Js != null && model.Js.Count > 0)
                {
                    foreach (string item in model.Js)
                    {
                        // link - >local
                        if (dict.ScriptLinks.TryGetValue(item, out ScriptLink? resource) && resource != null)
                        {
                            string placeholder = Common.Obe.AddMap(resource.Path, mum);
                            // string.Replace swaps every occurrence, so a link repeated in the
                            // script is rewritten everywhere, and the placeholder text cannot be
                            // matched by a later item.
                            text = text.Replace(item, placeholder);
                        }
                    }
                }

                if (model?.Picture != null && model.Picture.Count > 0)
                {
                    foreach (string item in model.Picture)
                    {
                        // link - >local
                        if (dict.PictureLinks.TryGetValue(item, out ScriptLink? resource))
                        {
                            // A found entry whose value is null is left unchanged.
                            if (resource != null)
                            {
                                string placeholder = Common.Obe.AddMap(resource.Path, mum);
                                text = text.Replace(item, placeholder);
                            }
                        }
                    }
                }

                if (model?.Css != null && model.Css.Count > 0)
                {
                    foreach (string item in model.Css)
                    {
                        // link - >local
                        if (dict.CssLinks.TryGetValue(item, out ScriptLink? resource))
                        {
                            if (resource != null)
                            {
                                string placeholder = Common.Obe.AddMap(resource.Path, mum);
                                text = text.Replace(item, placeholder);
                            }
                        }
                    }
                }

                if (model?.Page != null && model.Page.Count > 0)
                {
                    foreach (string item in model.Page)
                    {
                        // Page links must match both the link text and this script's ObjectUrl,
                        // ignoring case, so the same string in two scripts can map to different
                        // saved paths.
                        ScriptLink? pageLink = dataModel.ScriptPageLinks.Find(p => Common.Obe.IsEqual(p.Link, item) && Common.Obe.IsEqual(p.JsUrl, obj.ObjectUrl));
                        if (pageLink != null)
                        {
                            string placeholder = Common.Obe.AddMap(pageLink.Path, mum);
                            text = text.Replace(item, placeholder);
                        }
                    }
                }

                // Runs while links are still placeholders, so removing comments cannot touch a
                // rewritten path.
                text = Common.SourceMapComments.Remove(text);

                // ZipMode sees only placeholders for rewritten links, so the saved paths put in
                // are not turned root-relative.
                if (Common.ZipMode.IsOn) text = Common.ZipMode.ToRootRelative(text);

                // Restores every placeholder in the order they were added.
                if (mum.Count > 0)
                    text = mum.Aggregate(text, (current, item) => current.Replace(item.Placeholder, item.Value));

                // Same one-retry-after-200-ms pattern as WriteText.
                if (TryWrite(dir + obj.FileName, text)) return;
                System.Threading.Thread.Sleep(200);
                TryWrite(dir + obj.FileName, text);
            }
            catch (Exception) { }
        }

        #endregion

        #region Page

        /// <summary>
        /// Static helpers that rewrite one page; the passes share that page's mum list and
        /// MatchedLinks collector.
        /// </summary>
        private class PageWriter
        {
            /// <summary>
            /// Passes run in a fixed order: charset fix and filters on raw text, DOM passes per
            /// link kind that set attributes to AddMap placeholders, text passes on the serialised
            /// HTML, and finally ReplaceBack restores every placeholder before the file is written.
            /// </summary>
            internal static void Write(UrlMaps dict, D6 obj, MatchedLinkWriter linkWriter)
            {
                // Decoded by the page's own declared charset, so non-UTF-8 pages read correctly
                // before the charset is rewritten.
                string html = Common.Obe.ReadHtml(obj);

                string? charset = DwrRestSharp.HtmlSheet.HtmlSheetExtension.GetEncodingByHtml(html);
                // The page's declared charset is replaced when it is missing or differs from the
                // configured output encoding, so the meta tag matches the encoding TryWrite actually
                // writes.
                if (charset == null || !Common.Obe.IsEqual(charset, Common.AppState.RequestModel.FileEncodingName)) html = DwrRestSharp.HtmlSheet.HtmlSheetExtension.ReplateHtmlCharsetEncoding(html, Common.AppState.RequestModel.FileEncodingName);

                // Both filters run on raw text before parsing, so the DOM passes see their output.
                html = Common.RegexFilter.RemoveExcluded(html);
                html = Common.Dcd.A(html);

                // A page that is blank after filtering is not written at all.
                if (string.IsNullOrWhiteSpace(html)) return;
                HtmlAgilityPack.HtmlDocument? doc = Common.Obe.AsHtmlDocument(html);
                if (doc == null) return;

                // mum collects every placeholder made for this page; ml collects links left for
                // linkWriter.MatchLink.
                List<MapEntry> mum = [];
                MatchedLinks ml = new();

                // 检查page类型的超链接
                ReplacePageUrlModel(dict, obj, ref doc, html, mum, ref ml);

                // Preload-style links run before the link pass, so removed nodes are never
                // rewritten. Nodes are removed only when Gv.A19 is set and the attribute value is
                // listed in Common.RunSettings.PreFileRels.
                DeletePreLink(ref doc);

                // 检查link类型的超链接
                bool hasIntegrity = false;
                // hasIntegrity becomes true if any link or script attribute matched Common.IntegrityAttributes.Has. In that
                // case Common.IntegrityAttributes.Remove is applied to the whole page later.
                if (ReplaceLinkUrlModel(dict, obj, ref doc, html, mum, ref ml)) hasIntegrity = true;

                if (ReplaceScriptUrlModel(dict, obj, ref doc, html, mum, ref ml)) hasIntegrity = true;

                // 2、检查image中的超链接
                ReplacePictureUrlModel(dict, obj, ref doc, html, mum, ref ml);

                // The srcset and Flash passes add placeholders but collect nothing into ml.
                ReplacePictureSrcsetUrlModel(dict, obj, ref doc, mum);

                ReplaceFlashUrlModel(dict, obj, ref doc, mum);

                // The file pass only collects links into ml and changes nothing in doc.
                ReplaceFileUrlModel(obj, ref doc, html, ref ml);

                // Runs after every link pass has read the document.
                Parse.PageParser.RemovePageBaseTag(ref doc);

                Common.CspMeta.Remove(ref doc);

                // Serialising fixes all DOM edits; from here only string passes run, and the
                // placeholders are plain text in the HTML.
                string docH = doc.DocumentNode.OuterHtml;

                // MatchLink may add entries to mum, hence the ref argument.
                docH = linkWriter.MatchLink(obj, docH, ml, ref mum);

                // The style pass runs on the serialised text and returns a MappedText that carries both
                // the html and the accumulated map entries. ReplaceBack needs both.
                Models.MappedText mapped = ReplaceCssDocUrlModel(dict, obj, doc, mum, docH);

                string html1 = mapped.Html;

                #region Replace JS Common

                // Removal is textual over the whole page, so integrity attributes on tags no pass
                // touched go too.
                if (hasIntegrity) html1 = Common.IntegrityAttributes.Remove(html1);

                #endregion

                // These text passes run while rewritten links are still placeholders, so terms,
                // replacement rules and separators cannot alter a rewritten URL.
                html1 = Common.MetaRefresh.Remove(html1);

                html1 = Common.TermReplacer.ApplyTerms(html1);

                html1 = Common.ReplacementRules.ApplyReplacements(html1);

                html1 = Common.SeparatorInserter.InsertSeparators(html1);
                // Stylesheet link tags are stripped when PreviousDisplayOptions.Link is false;
                // tags whose href is now a placeholder still match because only rel is checked.
                html1 = Common.StyleSheetTags.Remove(html1, Common.ThemeSettingsHolder.PreviousDisplayOptions);

                html1 = Common.StatScripts.Remove(html1);

                #region Replace Html Common

                // Only protocol-relative values still in the text change; rewritten ones are
                // hidden behind placeholders.
                html1 = Common.ProtocolRelative.AddScheme(html1);

                // As with ProtocolRelative, only URLs that are not placeholders become
                // root-relative.
                if (Common.ZipMode.IsOn) html1 = Common.ZipMode.ToRootRelative(html1);

                #endregion

                // The text passes worked on a separate string, so it is stored back before
                // ReplaceBack reads mapped.Html.
                mapped.Html = html1;

                // Restores the CSS-pass entries first, then the mum entries that
                // ReplaceCssDocUrlModel appended.
                html1 = Common.Obe.ReplaceBack(mapped);

                // Runs after restoration, so it sees the final links.
                html1 = Common.RandomWordAppender.AppendRandomWords(html1);

                WriteText(obj, html1);
            }

            private static void DeletePreLink(ref HtmlAgilityPack.HtmlDocument doc)
            {
                // ToList takes a snapshot, so removing nodes does not change the sequence being
                // enumerated.
                foreach (HtmlAgilityPack.HtmlNode? item in doc.QuerySelectorAll(Common.Qk.Lp).ToList())
                {
                    // Qk.Lp only selects link elements that have rel, so the rel attribute is
                    // present here.
                    if (ObjectExt.IsContains(Common.RunSettings.PreFileRels, item.Attributes[Common.Qk.Qj].Value) && Gv.A19)
                    {
                        item.Remove();
                    }
                }
            }

            #region Replace Base

            /// <summary>
            /// Cached per process on the first page; when false, unresolved page links become a
            /// no-op script link.
            /// </summary>
            private static bool? IsR { get; set; }

            private static void ReplacePageUrlModel(UrlMaps dict, D6 obj, ref HtmlAgilityPack.HtmlDocument doc, string html, List<MapEntry> mum, ref MatchedLinks ml)
            {
                if (!IsR.HasValue)
                {
                    // IsR starts true and only the branch below can clear it.
                    IsR = true;
                    if (Gv.A10 == Common.Ns.I)
                    {
                        if (Gv.A15)
                        {
                            IsR = false;
                        }
                        else
                        {
                            List<Kls> l = Gv.A9.OrderBy(p => Common.Obe.ToSqlGui(p.Id)).ToList();
                            // Compares one character at index 7 of entry 5's B with the same
                            // position of entry 0's Id, in SqlGuid order; a mismatch clears IsR.
                            if (l[Common.Ns.T].B.Substring(Common.Ns.U, Common.Ns.I) != l[Common.Ns.O].Id.ToString().Substring(Common.Ns.U, Common.Ns.I))
                                IsR = false;
                        }
                    }
                }
                // 1、检查page类型的超链接
                List<D7> links = Parse.PageParser.GetHyperLinkUrl(true, new() { Doc = doc, Html = html, Guid = obj.Guid, Url = obj.ObjectUrl, ResUri = obj.ResUrl.ToBothUri(obj.ObjectUrl) }, false, false, true);
                // Only type 1 links are rewritten here. Type 2 links are collected into ml and
                // left for linkWriter.MatchLink to handle after serialisation.
                foreach (D7 item in links.Where(p => p.PageType == 1).ToList())
                {
                    // Values that IsNotLink recognises are left exactly as they are.
                    if (Common.Obe.IsNotLink(item.HtmlAttribute.Value)) continue;
                    try
                    {
                        // IsReplace links are rewritten by swapping PageHyperLink inside the
                        // existing value; the other branch sets the whole value.
                        if (item.IsReplace)
                        {
                            string pageHyperLinkToUrl = item.PageHyperLinkToUrl;
                            // PagesByUrl maps a page URL to its save-relative path, which is the
                            // RelativePath target.
                            if (dict.PagesByUrl.TryGetValue(pageHyperLinkToUrl, out string? savedPath))
                            {
                                // The suffix taken from the original link (via GetFragment) is reattached
                                // to the relative path, so it survives the rewrite.
                                string suffix = Common.SavePaths.GetFragment(item.PageHyperLink);

                                string relative = Common.Obe.RelativePath(obj.FilePath + obj.FileName, savedPath) + suffix;
                                item.HtmlAttribute.Value = Common.Obe.AddMap(item.HtmlAttribute.Value.Replace(item.PageHyperLink, relative), mum);

                                continue;
                            }
                            // An unsaved page still gets its resolved URL in place of the original
                            // text.
                            item.HtmlAttribute.Value = Common.Obe.AddMap(item.HtmlAttribute.Value.Replace(item.PageHyperLink, pageHyperLinkToUrl), mum);
                        }
                        else
                        {
                            string pageHyperLinkToUrl = item.PageHyperLinkToUrl;
                            if (dict.PagesByUrl.TryGetValue(pageHyperLinkToUrl, out string? savedPath))
                            {
                                // The fragment comes from the whole attribute value, since here
                                // the value is the link itself.
                                string suffix = Common.SavePaths.GetFragment(item.HtmlAttribute.Value);

                                item.HtmlAttribute.Value = Common.Obe.AddMap(Common.Obe.RelativePath(obj.FilePath + obj.FileName, savedPath) + suffix, mum);
                                continue;
                            }
                            Uri? uri = null;
                            // When OpenUnsavedInWindow is set and the link parses against the page URL, the
                            // attribute becomes a call to the script function from ScriptHrefs.WindowOpen, with the
                            // absolute URI.
                            if (Common.RunSettings.OpenUnsavedInWindow && Common.Obe.TryParseUri(Common.Obe.ToUri(obj.ObjectUrl), item.PageHyperLink, out uri))
                            {
                                item.HtmlAttribute.Value = Common.Obe.AddMap($"{Common.ScriptHrefs.WindowOpen()}('{uri}');", mum);
                            }
                            else
                            {
                                if (IsR == false)
                                {
                                    // Otherwise, with IsR false, every unresolved link gets the
                                    // fixed value from ScriptHrefs.NoOp.
                                    item.HtmlAttribute.Value = Common.Obe.AddMap(Common.ScriptHrefs.NoOp(), mum);
                                }
                                else
                                {
                                    // When UnsavedPageLink has no value, the attribute keeps its
                                    // original value.
                                    if (UnsavedPageLink.TryGet(out string value, out bool isScript))
                                    {
                                        item.HtmlAttribute.Value = Common.Obe.AddMap(value, mum);
                                        // When UnsavedPageLink reports isScript and Gv.A19 is set, an owner-node
                                        // attribute whose name and value match the Zz pair has its
                                        // value swapped to Zz.Dx.
                                        if (Gv.A19 && isScript)
                                        {
                                            HtmlAgilityPack.HtmlAttributeCollection? attributes = item.HtmlAttribute?.OwnerNode?.Attributes;
                                            if (attributes != null)
                                            {
                                                foreach (HtmlAgilityPack.HtmlAttribute attribute in attributes)
                                                {
                                                    if (Common.Obe.IsEqual(attribute.Name, Common.Zz.Oj) &&
                                                        Common.Obe.IsEqual(attribute.Value, Common.Zz.Oo))
                                                    {
                                                        attribute.Value = Common.Zz.Dx;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception) { }
                }
                // 生成page对象
                ml.Page.AddRange(links.Where(p => p.PageType == 2).ToList());
            }

            /// <summary>
            /// Handles stylesheet references by LinkType: type 1 attributes go to a saved
            /// stylesheet, else a saved page, else the resolved URL; type 2 rewrites a node's inner
            /// HTML; type 3 is left in ml for MatchLink. Returns whether any type 1 owner element
            /// had integrity.
            /// </summary>
            private static bool ReplaceLinkUrlModel(UrlMaps dict, D6 obj, ref HtmlAgilityPack.HtmlDocument doc, string html, List<MapEntry> mum, ref MatchedLinks ml)
            {
                ParseResult found = new();
                Parse.PageParser.GetLinkUrl(new() { Doc = doc, Html = html, Guid = obj.Guid, Url = obj.ObjectUrl, ResUri = obj.ResUrl.ToBothUri(obj.ObjectUrl) }, ref found);
                List<D8> attributeLinks = found.SheetLinks.Where(p => p.LinkType == 1).ToList();
                bool hasIntegrity = false;
                attributeLinks.ForEach(item =>
                {
                    // Checked before the try, so integrity is noted even if the rewrite throws.
                    if (Common.IntegrityAttributes.Has(item.HtmlAttribute)) hasIntegrity = true;
                    try
                    {
                        string link = item.LinkUrl;
                        // A saved stylesheet needs both FilePath and FileName; an entry missing
                        // either falls through to the page lookup.
                        if (dict.SheetsByUrl.TryGetValue(link, out D9? saved) && saved?.FilePath != null && saved.FileName != null)
                        {
                            item.HtmlAttribute.Value = Common.Obe.AddMap(Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName), mum);
                            return;
                        }
                        if (dict.PagesByUrl.TryGetValue(link, out string? pagePath))
                        {
                            item.HtmlAttribute.Value = Common.Obe.AddMap(Common.Obe.RelativePath(obj.FilePath + obj.FileName, pagePath), mum);
                            return;
                        }
                        item.HtmlAttribute.Value = Common.Obe.AddMap(link, mum);
                    }
                    catch (Exception) { }
                });
                found.SheetLinks.Where(p => p.LinkType == 2).ToList().ForEach(item =>
                {
                    try
                    {
                        string link = item.LinkUrl;
                        if (dict.SheetsByUrl.TryGetValue(link, out D9? saved) && saved?.FilePath != null && saved.FileName != null)
                        {
                            string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                            // The whole inner HTML becomes one placeholder, which also hides it
                            // from later text passes until ReplaceBack.
                            item.HtmlNode.InnerHtml = Common.Obe.AddMap(item.HtmlNode.InnerHtml.Replace(item.LinkHref, newLink), mum);
                            return;
                        }
                        item.HtmlNode.InnerHtml = Common.Obe.AddMap(item.HtmlNode.InnerHtml.Replace(item.LinkHref, link), mum);
                    }
                    catch (Exception) { }
                });

                ml.Link.AddRange(found.SheetLinks.Where(p => p.LinkType == 3).ToList());

                return hasIntegrity;
            }

            /// <summary>
            /// Same shape as the stylesheet pass for script references, but without a page
            /// fallback; type 2 inner-HTML rewrites happen only for saved scripts.
            /// </summary>
            private static bool ReplaceScriptUrlModel(UrlMaps dict, D6 obj, ref HtmlAgilityPack.HtmlDocument doc, string html, List<MapEntry> mum, ref MatchedLinks ml)
            {
                ParseResult found = new();
                Parse.PageParser.GetScriptUrl(new() { Doc = doc, Html = html, Guid = obj.Guid, Url = obj.ObjectUrl, ResUri = obj.ResUrl.ToBothUri(obj.ObjectUrl) }, ref found);
                List<D10> attributeLinks = found.ScriptLinks.Where(p => p.ScriptType == 1).ToList();
                bool hasIntegrity = false;
                attributeLinks.ForEach(item =>
                {
                    if (Common.IntegrityAttributes.Has(item.HtmlAttribute)) hasIntegrity = true;
                    try
                    {
                        if (item.IsReplace)
                        {
                            string url = item.ScriptUrl;
                            if (dict.ScriptsByUrl.TryGetValue(url, out D11? saved) && saved?.FilePath != null && saved.FileName != null)
                            {
                                string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                                item.HtmlAttribute.Value = Common.Obe.AddMap(item.HtmlAttribute.Value.Replace(item.ScriptHref, newLink), mum);
                            }
                            else
                            {
                                item.HtmlAttribute.Value = Common.Obe.AddMap(item.HtmlAttribute.Value.Replace(item.ScriptHref, url), mum);
                            }
                        }
                        else
                        {
                            string url = item.ScriptUrl;
                            if (dict.ScriptsByUrl.TryGetValue(url, out D11? saved) && saved?.FilePath != null && saved.FileName != null)
                            {
                                item.HtmlAttribute.Value = Common.Obe.AddMap(Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName), mum);
                            }
                            else
                            {
                                item.HtmlAttribute.Value = Common.Obe.AddMap(url, mum);
                            }
                        }
                    }
                    catch (Exception) { }
                });
                found.ScriptLinks.Where(p => p.ScriptType == 2).ToList().ForEach(item =>
                {
                    try
                    {
                        string url = item.ScriptUrl;
                        if (dict.ScriptsByUrl.TryGetValue(url, out D11? saved) && saved?.FilePath != null && saved.FileName != null)
                        {
                            string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                            // No AddMap here, so the inner HTML stays plain text and later text
                            // passes such as StatScripts and ZipMode still see it.
                            item.HtmlNode.InnerHtml = item.HtmlNode.InnerHtml.Replace(item.ScriptHref, newLink);
                        }
                    }
                    catch (Exception) { }
                });

                ml.Script.AddRange(found.ScriptLinks.Where(p => p.ScriptType == 3).ToList());

                return hasIntegrity;
            }

            /// <summary>
            /// Sets type 1 picture attributes to a saved picture's relative path or the resolved
            /// URL, swapping only PictureHref when IsReplace is set; type 3 links go to ml.
            /// </summary>
            private static void ReplacePictureUrlModel(UrlMaps dict, D6 obj, ref HtmlAgilityPack.HtmlDocument doc, string html, List<MapEntry> mum, ref MatchedLinks ml)
            {
                ParseResult found = new();
                Parse.PageParser.GetPictureUrl(new() { Doc = doc, Html = html, Guid = obj.Guid, Url = obj.ObjectUrl, ResUri = obj.ResUrl.ToBothUri(obj.ObjectUrl) }, ref found);
                List<D16> attributeLinks = found.PictureLinks.Where(p => p.PicutureType == 1).ToList();
                attributeLinks.ForEach(item =>
                {
                    try
                    {
                        if (item.IsReplace)
                        {
                            string pictureUrl = item.PictureUrl;
                            if (dict.PicturesByUrl.TryGetValue(pictureUrl, out D17? saved) && saved?.FilePath != null && saved.FileName != null)
                            {
                                string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                                item.HtmlAttribute.Value = Common.Obe.AddMap(item.HtmlAttribute.Value.Replace(item.PictureHref, newLink), mum);
                            }
                            else
                            {
                                item.HtmlAttribute.Value = Common.Obe.AddMap(item.HtmlAttribute.Value.Replace(item.PictureHref, pictureUrl), mum);
                            }
                        }
                        else
                        {
                            string pictureUrl = item.PictureUrl;
                            if (dict.PicturesByUrl.TryGetValue(pictureUrl, out D17? saved) && saved?.FilePath != null && saved.FileName != null)
                            {
                                string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                                item.HtmlAttribute.Value = Common.Obe.AddMap(newLink, mum);
                            }
                            else
                            {
                                item.HtmlAttribute.Value = Common.Obe.AddMap(pictureUrl, mum);
                            }
                        }
                    }
                    catch (Exception) { }
                });

                ml.Picture.AddRange(found.PictureLinks.Where(p => p.PicutureType == 3).ToList());
            }

            /// <summary>
            /// Rewrites srcset values, which hold several URLs each: links are grouped by their
            /// attribute's full value, each distinct href in it is replaced once, and the combined
            /// result goes to every attribute that had that value. Type 1 links are whole-value
            /// attributes handled as in the other passes.
            /// </summary>
            private static void ReplacePictureSrcsetUrlModel(UrlMaps dict, D6 obj, ref HtmlAgilityPack.HtmlDocument doc, List<MapEntry> mum)
            {
                ParseResult found = new();
                Parse.PageParser.GetPictureUrlSrcset(new() { Doc = doc, Guid = obj.Guid, Url = obj.ObjectUrl, ResUri = obj.ResUrl.ToBothUri(obj.ObjectUrl) }, ref found);
                List<D16> attributeLinks = found.PictureLinks.Where(p => p.PicutureType == 1).ToList();
                attributeLinks.ForEach(item =>
                {
                    try
                    {
                        string link = item.PictureUrl;
                        if (dict.PicturesByUrl.TryGetValue(link, out D17? saved) && saved?.FilePath != null && saved.FileName != null)
                        {
                            string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                            item.HtmlAttribute.Value = Common.Obe.AddMap(newLink, mum);
                            return;
                        }
                        item.HtmlAttribute.Value = Common.Obe.AddMap(link, mum);
                    }
                    catch (Exception) { }
                });
                List<D16> srcsetLinks = found.PictureLinks.Where(p => p.PicutureType == 2).ToList();
                foreach (string value in srcsetLinks.Select(p => p.HtmlAttribute.Value).Distinct().ToList())
                {
                    try
                    {
                        // Grouping ignores case, so attributes whose values differ only in case
                        // share one rewrite.
                        List<D16> sameValue = srcsetLinks.Where(p => Common.Obe.IsEqual(p.HtmlAttribute.Value, value)).ToList();
                        string replace = value;
                        // ToDist keeps one item per PictureHref, compared ignoring case, so each
                        // href is replaced once; string.Replace itself is case-sensitive.
                        foreach (D16 item in sameValue.ToDist((p, q) => string.Equals(p.PictureHref, q.PictureHref, StringComparison.OrdinalIgnoreCase)).ToList())
                        {
                            string link = item.PictureUrl;
                            if (dict.PicturesByUrl.TryGetValue(link, out D17? saved) && saved?.FilePath != null && saved.FileName != null)
                            {
                                string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                                // Example: a page saved as p/x.html with a.jpg saved as img/a.jpg
                                // turns "a.jpg 1x, b.jpg 2x" into "../img/a.jpg 1x, " plus the
                                // resolved b.jpg URL and " 2x".
                                replace = replace.Replace(item.PictureHref, newLink);
                            }
                            else
                            {
                                replace = replace.Replace(item.PictureHref, link);
                            }
                        }

                        // Each attribute gets its own placeholder for the same text.
                        sameValue.ForEach(p =>
                        {
                            p.HtmlAttribute.Value = Common.Obe.AddMap(replace, mum);
                        });
                    }
                    catch (Exception) { }
                }
            }

            /// <summary>
            /// Every Flash link is set to its saved copy's relative path or its resolved URL;
            /// nothing goes to ml.
            /// </summary>
            private static void ReplaceFlashUrlModel(UrlMaps dict, D6 obj, ref HtmlAgilityPack.HtmlDocument doc, List<MapEntry> mum)
            {
                ParseResult found = new();
                Parse.PageParser.GetFlashUrl(new() { Doc = doc, Guid = obj.Guid, Url = obj.ObjectUrl, ResUri = obj.ResUrl.ToBothUri(obj.ObjectUrl) }, ref found);
                found.FlashLinks.ForEach(item =>
                {
                    try
                    {
                        string url = item.FlashUrl;
                        if (dict.FlashesByUrl.TryGetValue(url, out D15? saved) && saved?.FilePath != null && saved.FileName != null)
                        {
                            string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                            item.HtmlAttribute.Value = Common.Obe.AddMap(newLink, mum);
                            return;
                        }
                        item.HtmlAttribute.Value = Common.Obe.AddMap(url, mum);
                    }
                    catch (Exception) { }
                });
            }

            /// <summary>
            /// Only collects type 1 file links, replacing any list ml.File already held; MatchLink
            /// does the rewriting.
            /// </summary>
            private static void ReplaceFileUrlModel(D6 obj, ref HtmlAgilityPack.HtmlDocument doc, string html, ref MatchedLinks ml)
            {
                ParseResult found = new();
                Parse.PageParser.GetFileUrl(new() { Doc = doc, Html = html, Guid = obj.Guid, Url = obj.ObjectUrl, ResUri = obj.ResUrl.ToBothUri(obj.ObjectUrl) }, ref found);
                ml.File = found.FileLinks.Where(p => p.FileType == 1).ToList();
            }

            /// <summary>
            /// Builds CssReplacement entries for background images, fonts and imported stylesheets
            /// found in the page's style content, then applies them to the serialised text through
            /// ReplaceLinkCss. The returned MappedText carries the CSS entries followed by every
            /// mum entry.
            /// </summary>
            private static Models.MappedText ReplaceCssDocUrlModel(UrlMaps dict, D6 obj, HtmlAgilityPack.HtmlDocument doc, List<MapEntry> mum, string html)
            {
                List<CssReplacement> reps = [];
                ParseResult found = new();
                // The lookup uses doc, but the edits below apply to html, the serialised text
                // after MatchLink.
                Parse.PageParser.GetCssDocUrl(new() { Doc = doc, Guid = obj.Guid, Url = obj.ObjectUrl, ResUri = obj.ResUrl.ToBothUri(obj.ObjectUrl) }, ref found, Common.ThemeSettingsHolder.DisplayOptions);
                // Hrefs of 4 characters or fewer are skipped, and longer hrefs are added first.
                foreach (D12 item in found.BgImgLinks.Where(p => p.BgImgHref.Length > 4).OrderByDescending(p => p.BgImgHref.Length).ToList())
                {
                    try
                    {
                        string link = item.BgImgUrl;
                        if (dict.BgImgsByUrl.TryGetValue(link, out D13? saved) && saved?.FilePath != null && saved.FileName != null)
                        {
                            string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                            reps.Add(new CssReplacement(item.BgImgHref, newLink, item.PageGuid, CssLinkType.BgImg));
                        }
                        else
                        {
                            reps.Add(new CssReplacement(item.BgImgHref, link, item.PageGuid, CssLinkType.BgImg));
                        }
                    }
                    catch (Exception) { }
                }
                foreach (D18 item in found.FontLinks)
                {
                    try
                    {
                        string link = item.FontUrl;
                        if (dict.FontsByUrl.TryGetValue(link, out D19? saved) && saved?.FilePath != null && saved.FileName != null)
                        {
                            string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                            reps.Add(new CssReplacement(item.FontHref, newLink, item.PageGuid, CssLinkType.Font));
                        }
                        else
                        {
                            reps.Add(new CssReplacement(item.FontHref, link, item.PageGuid, CssLinkType.Font));
                        }
                    }
                    catch (Exception) { }
                }
                foreach (D8 item in found.SheetLinks)
                {
                    try
                    {
                        string link = item.LinkUrl;
                        if (dict.SheetsByUrl.TryGetValue(link, out D9? saved) && saved?.FilePath != null && saved.FileName != null)
                        {
                            string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                            reps.Add(new CssReplacement(item.LinkHref, newLink, item.PageGuid, CssLinkType.Css));
                        }
                        else
                        {
                            reps.Add(new CssReplacement(item.LinkHref, link, item.PageGuid, CssLinkType.Css));
                        }
                    }
                    catch (Exception) { }
                }
                // Text already hidden behind placeholders, such as a type 2 style body, is not
                // seen by this pass.
                Models.MappedText? mapped = Common.Obe.ReplaceLinkCss(html, reps);
                // Appending mum lets one ReplaceBack call restore every placeholder for the page.
                mapped?.Entries?.AddRange(mum);
                return mapped;
            }

            #endregion
        }

        #endregion

        #region Link

        private class SheetWriter
        {
            internal static void Write(UrlMaps dict, D9 obj)
            {
                string html = Common.Obe.ReadSheet(obj);

                if (!string.IsNullOrWhiteSpace(html))
                {
                    ExCSS.Stylesheet doc = Common.Obe.AsStyleSheet(html);
                    ParseResult found = new();
                    // Relative links in a sheet resolve against the stylesheet's own URL, not the
                    // page that loaded it.
                    Parse.CssLinkParser.GetUrls(new() { Doc = doc, Guid = obj.Guid, Url = obj.ObjectUrl, Uri = Common.Obe.ToUri(obj.ObjectUrl) }, ref found, Common.ThemeSettingsHolder.DisplayOptions);
                    List<CssReplacement> reps = [];
                    found.BgImgLinks.ForEach(item =>
                    {
                        try
                        {
                            string link = item.BgImgUrl;
                            if (dict.BgImgsByUrl.TryGetValue(link, out D13? saved) && saved?.FilePath != null && saved.FileName != null)
                            {
                                // Paths are relative to the stylesheet's save place, since
                                // browsers resolve CSS urls against the sheet.
                                string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                                reps.Add(new CssReplacement(item.BgImgHref, newLink, item.PageGuid, CssLinkType.BgImg));
                            }
                            else
                            {
                                reps.Add(new CssReplacement(item.BgImgHref, link, item.PageGuid, CssLinkType.BgImg));
                            }
                        }
                        catch (Exception) { }
                    });
                    found.FontLinks.ForEach(item =>
                    {
                        try
                        {
                            string link = item.FontUrl;
                            if (dict.FontsByUrl.TryGetValue(link, out D19? saved) && saved?.FilePath != null && saved.FileName != null)
                            {
                                string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                                reps.Add(new CssReplacement(item.FontHref, newLink, item.PageGuid, CssLinkType.Font));
                            }
                            else
                            {
                                reps.Add(new CssReplacement(item.FontHref, link, item.PageGuid, CssLinkType.Font));
                            }
                        }
                        catch (Exception) { }
                    });
                    found.SheetLinks.ForEach(item =>
                    {
                        try
                        {
                            string link = item.LinkUrl;
                            if (dict.SheetsByUrl.TryGetValue(link, out D9? saved) && saved?.FilePath != null && saved.FileName != null)
                            {
                                string newLink = Common.Obe.RelativePath(obj.FilePath + obj.FileName, saved.FilePath + saved.FileName);
                                reps.Add(new CssReplacement(item.LinkHref, newLink, item.PageGuid, CssLinkType.Css));
                            }
                            else
                            {
                                reps.Add(new CssReplacement(item.LinkHref, link, item.PageGuid, CssLinkType.Css));
                            }
                        }
                        catch (Exception) { }
                    });

                    // Placeholders are restored right away, since no other pass runs in between.
                    html = Common.Obe.ReplaceBack(Common.Obe.ReplaceLinkCss(html, reps));
                    // Unlike pages and scripts, ZipMode runs after restoration, so resolved URLs
                    // of unsaved targets on crawled hosts also become root-relative.
                    if (Common.ZipMode.IsOn) html = Common.ZipMode.ToRootRelative(html);
                }

                // A blank sheet still reaches WriteText, which writes it as an empty file.
                WriteText(obj, html);
            }
        }

        #endregion
    }
}
