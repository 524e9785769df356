/*
 * Collects every kind of link from a parsed HTML page into D7 lists or a ParseResult: hyperlinks,
 * pictures including srcset candidates, element and inline styles, scripts, stylesheet links,
 * Flash and files. Each entry method first applies the page's base through SetBaseHref, then
 * resolves values against BaseUrl or, when that is null, ResUri. A kind can have up to three
 * sources, each tagged with its own type number: CSS selectors from RunSettings, references inside
 * HTML comments, and raw-HTML regex matches that run only when Gv.A19 is set. Links are appended
 * without de-duplication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DwrUtility;
using ExCSS;
using HtmlAgilityPack;
using Tool.Common;
using Tool.Models;

namespace Tool.Parse
{
    /// <summary>
    /// Every member is static, so the class is used without creating instances.
    /// </summary>
    internal abstract class PageParser
    {
        /// <summary>
        /// PageParam is a class, so setting BaseUrl is seen by the caller with or without ref.
        /// Nothing changes when there is no document, no node matching Go.Fv, no non-blank Go.Gp
        /// value, or no ResUri; a relative value resolves against ResUri.
        /// </summary>
        internal static void SetBaseHref(ref PageParam param)
        {
            if (param.Doc == null)
            {
                return;
            }

            HtmlNode node = param.Doc.QuerySelector(Go.Fv);

            // The attribute name is lowered before comparing with Go.Gp, and only the first match
            // is used.
            HtmlAttribute attribute = node?.Attributes?.FirstOrDefault(attr => attr.Name.ToLower() == Go.Gp);

            // Without ResUri a relative value has nothing to resolve against, so BaseUrl is left
            // as it was.
            if (attribute?.Value == null || attribute.Value.IsWhiteSpace() || param.ResUri == null)
            {
                return;
            }

            // If parsing fails, BaseUrl keeps its earlier value, which may be null.
            if (Obe.TryParseUri(param.ResUri, attribute.Value, out Uri baseUrl))
            {
                param.BaseUrl = baseUrl;
            }
        }

        /// <summary>
        /// Removes only the first node matching Go.Fv; the document is changed in place, so the ref
        /// adds nothing.
        /// </summary>
        internal static void RemovePageBaseTag(ref HtmlDocument doc)
        {
            HtmlNode node = doc.QuerySelector(Go.Fv);

            node?.Remove();
        }

        /// <summary>
        /// Shared by all pages; null until the first selector pass of GetHyperLinkUrl computes it,
        /// and only that method assigns it.
        /// </summary>
        private static bool? IsR { get; set; }

        /// <summary>
        /// Runs each configured page selector in order, then the raw-HTML matcher, and returns
        /// every accepted D7; keepAttribute decides whether records keep a live HtmlAttribute.
        /// </summary>
        internal static List<D7> GetHyperLinkUrl(bool isAllDomain, PageParam param, bool useExclusion, bool useInclusion, bool keepAttribute)
        {
            SetBaseHref(ref param);
            List<D7> haLists = new List<D7>();
            if (RunSettings.PageSelectors != null && RunSettings.PageSelectors.Count > 0)
            {
                foreach (SelectorSetting querySelector in RunSettings.PageSelectors)
                {
                    GetHyperLinkUrlDetail(isAllDomain, param, querySelector, ref haLists, useExclusion, useInclusion, keepAttribute);
                    // Computed after the first selector of the first call; when it ends false the
                    // remaining selectors are skipped with a log entry, but the raw-HTML matching
                    // below still runs.
                    if (IsR == null)
                    {
                        IsR = true;
                        if (Gv.A10 == Ns.I)
                        {
                            if (Gv.A15)
                            {
                                IsR = false;
                            }
                            else
                            {
                                Ckx check = new Ckx
                                {
                                    McId = Gv.A7,
                                    Ticks = Gv.A11
                                };

                                string[] parts = Gv.A8;
                                // Sorting by Id.ToSqlGui() gives the index positions below a fixed
                                // meaning regardless of the order Gv.A9 holds its entries.
                                List<Kls> keys = Gv.A9.OrderBy(p => p.Id.ToSqlGui()).ToList();
                                string token = keys[Ns.Q].A;
                                string secret = parts[Ns.E + Ns.Q] + keys[Ns.I].B;

                                Rif license = new JwtTokenReader(new JWT.Serializers.JsonNetSerializer(), new JWT.JwtBase64UrlEncoder()).GetModel<Rif>(token, secret);

                                // Fails when McId differs or End is not later than Ticks; End
                                // equal to Ticks also fails.
                                if (license.McId != check.McId || license.End <= check.Ticks)
                                {
                                    IsR = false;
                                }
                            }
                        }

                        if (IsR == false)
                        {
                            Logger.Log(Sg.Em);
                            break;
                        }
                    }
                }
            }

            // Raw-HTML matches are appended after selector results, so selector records come first
            // in the returned list.
            GetPageMatchLink(isAllDomain, param, useExclusion, useInclusion, ref haLists);

            return haLists;
        }

        /// <summary>
        /// Adds pages found by the Anchors patterns, passing each through the same GetToUrl filters
        /// as selector links and tagging it PageType 2 with no attribute.
        /// </summary>
        private static void GetPageMatchLink(bool isAllDomain, PageParam param, bool useExclusion, bool useInclusion, ref List<D7> haLists)
        {
            if (!Gv.A19)
            {
                return;
            }

            if (RawHtmlPatterns.Anchors == null)
            {
                return;
            }

            List<string> matches = RawHtmlMatcher.Match(param.Html, RawHtmlPatterns.Anchors, MatchKind.Anchors);
            if (matches == null || matches.Count == 0)
            {
                return;
            }

            List<D7> matchList = new List<D7>();
            foreach (string match in matches)
            {
                // The match is passed through CleanValue before resolving, but the raw match text is what
                // gets stored as PageHyperLink.
                string cleaned = match.CleanValue();
                if (GetToUrl(isAllDomain, param, useExclusion, useInclusion, cleaned, out string toUrl))
                {
                    matchList.Add(new D7
                    {
                        PageHyperLinkGuid = Guid.NewGuid(),
                        PageGuid = param.Guid,
                        PageUrl = param.Url,
                        PageHyperLink = match,
                        PageHyperLinkToUrl = toUrl,
                        CreateDate = DateTime.Now,
                        HtmlAttribute = null,
                        IsReplace = false,
                        PageType = 2
                    });
                }
            }

            haLists.AddRange(matchList);
        }

        /// <summary>
        /// For each node matched by the selector, reads the configured attribute; with a Regex, the
        /// first match replaces the value and sets IsReplace, while a non-matching or invalid
        /// pattern drops the node unless the attribute is Go.Gp or Go.Wh, which keep their full
        /// value.
        /// </summary>
        private static void GetHyperLinkUrlDetail(bool isAllDomain, PageParam param, SelectorSetting querySelector, ref List<D7> haLists, bool useExclusion, bool useInclusion, bool keepAttribute)
        {
            IEnumerable<HtmlNode> nodes = param.Doc.QuerySelectorAll(querySelector.Selector);

            foreach (HtmlNode node in nodes)
            {
                HtmlAttribute attribute = node.Attributes.FirstOrDefault(attr => attr.Name.IsEqual(querySelector.Attribute));

                if (attribute != null)
                {
                    string href = attribute.Value;
                    bool isReplace = false;

                    if (!string.IsNullOrWhiteSpace(querySelector.Regex))
                    {
                        try
                        {
                            // The pattern is rebuilt for every node; an invalid pattern throws
                            // here and is handled by the catch below.
                            Regex regex = new Regex(querySelector.Regex);
                            MatchCollection matchs = regex.Matches(href);
                            if (matchs.Count > 0)
                            {
                                // Only the first match is kept, trimmed: pattern \d+ on p=12&q=3
                                // yields 12.
                                href = matchs[0].Value.Trim();
                                isReplace = true;
                            }
                            else
                            {
                                // Go.Gp and Go.Wh attributes fall through with their unmodified
                                // value instead of being dropped.
                                if (!attribute.Name.IsEqual(Go.Gp) && !attribute.Name.IsEqual(Go.Wh))
                                {
                                    continue;
                                }
                            }
                        }
                        catch (Exception) { if (!attribute.Name.IsEqual(Go.Gp) && !attribute.Name.IsEqual(Go.Wh)) { continue; } }
                    }

                    // The prefix filter RunSettings.NonLinkPrefixes applies only to values the regex did not extract. A
                    // regex match bypasses it.
                    if (!isReplace)
                    {
                        if (RunSettings.NonLinkPrefixes.Exists(p => href.IsStartsWith(p)))
                        {
                            continue;
                        }
                    }

                    if (GetToUrl(isAllDomain, param, useExclusion, useInclusion, href, out string toUrl))
                    {
                        // Next(0, 5) returns 0 to 4, so about one accepted link in five checks
                        // Hrs.C; when it is false the method logs and returns, abandoning the
                        // remaining nodes of this selector while records already added stay.
                        if (Cof.Rd.Next(0, 5) == 1)
                        {
                            if (!Hrs.C)
                            {
                                Logger.Log(string.Format(Tw.Jf, $@"{Ns.I}{Ns.O}"));
                                return;
                            }
                        }

                        D7 ha = new D7
                        {
                            PageHyperLinkGuid = Guid.NewGuid(),
                            PageGuid = param.Guid,
                            PageUrl = param.Url,
                            PageHyperLink = href,
                            PageHyperLinkToUrl = toUrl,
                            CreateDate = DateTime.Now,
                            IsReplace = isReplace,
                            PageType = 1
                        };
                        // Without keepAttribute HtmlAttribute stays null, so the record holds no
                        // reference into the document.
                        if (keepAttribute)
                        {
                            ha.HtmlAttribute = attribute;
                        }

                        haLists.Add(ha);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves value against BaseUrl or ResUri, then filters in order: empty result, domain
        /// check unless isAllDomain, excludes, includes. Exclusion wins: with PageIncludes [/news/]
        /// and PageExcludes [print], a URL containing /news/print/1 fails while one containing
        /// /news/2 passes. toUrl is set even when false is returned.
        /// </summary>
        private static bool GetToUrl(bool isAllDomain, PageParam param, bool useExclusion, bool useInclusion, string value, out string toUrl)
        {
            toUrl = (param.BaseUrl ?? param.ResUri).ToAbsoluteUrl(value);
            if (string.IsNullOrWhiteSpace(toUrl))
            {
                return false;
            }

            // Off-domain URLs are kept only when isAllDomain is set or IsFileByUrl accepts them.
            if (!isAllDomain && !toUrl.IsDomainUrl() && !toUrl.IsFileByUrl())
            {
                return false;
            }

            // Copied to a local because an out parameter cannot be captured by the lambdas below.
            string url = toUrl;
            if (useExclusion)
            {
                // An empty list means no filtering; the Count check only skips the scan.
                if (RunSettings.PageExcludes.Count > 0)
                {
                    if (RunSettings.PageExcludes.Exists(p => url.IsContain(p)))
                    {
                        return false;
                    }
                }
            }

            if (useInclusion)
            {
                if (RunSettings.PageIncludes.Count > 0)
                {
                    if (!RunSettings.PageIncludes.Exists(p => url.IsContain(p)))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Selector results come first, then raw-HTML matches; all go straight into
        /// dataModel.PictureLinks.
        /// </summary>
        internal static void GetPictureUrl(PageParam param, ref ParseResult dataModel)
        {
            SetBaseHref(ref param);
            if (RunSettings.PictureSelectors != null && RunSettings.PictureSelectors.Count > 0)
            {
                foreach (SelectorSetting querySelector in RunSettings.PictureSelectors)
                {
                    GetPictureUrlDetail(param, querySelector, ref dataModel);
                }
            }

            GetPictureMatchLink(param, ref dataModel);
        }

        /// <summary>
        /// Unlike page matches, pictures skip the domain and include filters. PictureHref keeps the
        /// raw match, while PictureUrl is built from the cleaned value.
        /// </summary>
        private static void GetPictureMatchLink(PageParam param, ref ParseResult dataModel)
        {
            if (!Gv.A19)
            {
                return;
            }

            if (RawHtmlPatterns.Pictures == null)
            {
                return;
            }

            List<string> matches = RawHtmlMatcher.Match(param.Html, RawHtmlPatterns.Pictures, MatchKind.Images);
            if (matches == null || matches.Count == 0)
            {
                return;
            }

            foreach (string match in matches)
            {
                string href = match.CleanValue();
                string toUrl = (param.BaseUrl ?? param.ResUri).ToAbsoluteUrl(href);
                if (string.IsNullOrWhiteSpace(toUrl))
                {
                    continue;
                }
                // Any image whose resolved address contains an entry of RunSettings.PictureExcludes is dropped.
                if (RunSettings.PictureExcludes.Count > 0)
                {
                    if (RunSettings.PictureExcludes.Exists(p => toUrl.IsContain(p)))
                    {
                        continue;
                    }
                }

                dataModel.PictureLinks.Add(new D16
                {
                    PictureGuid = Guid.NewGuid(),
                    PageGuid = param.Guid,
                    PageUrl = param.Url,
                    PictureHref = match,
                    PictureUrl = toUrl,
                    HtmlAttribute = null,
                    IsReplace = false,
                    PicutureType = 3
                });
            }
        }

        /// <summary>
        /// Same regex rule as for hyperlinks, except only a Go.Wh attribute survives a failed or
        /// invalid pattern; values IsBase64Img accepts are skipped, and no domain filter applies.
        /// </summary>
        private static void GetPictureUrlDetail(PageParam param, SelectorSetting querySelector, ref ParseResult dataModel)
        {
            IEnumerable<HtmlNode> nodes = param.Doc.QuerySelectorAll(querySelector.Selector);

            foreach (HtmlNode node in nodes)
            {
                HtmlAttribute attribute = node.Attributes.FirstOrDefault(attr => attr.Name.IsEqual(querySelector.Attribute));

                if (attribute != null)
                {
                    string src = attribute.Value;
                    bool isReplace = false;

                    if (!string.IsNullOrWhiteSpace(querySelector.Regex))
                    {
                        try
                        {
                            Regex regex = new Regex(querySelector.Regex);
                            MatchCollection matchs = regex.Matches(src);
                            if (matchs.Count > 0)
                            {
                                src = matchs[0].Value.Trim();
                                isReplace = true;
                            }
                            else
                            {
                                if (!attribute.Name.IsEqual(Go.Wh))
                                {
                                    continue;
                                }
                            }
                        }
                        catch (Exception) { if (!attribute.Name.IsEqual(Go.Wh)) { continue; } }
                    }

                    if (src.IsBase64Img())
                    {
                        continue;
                    }

                    string toUrl = (param.BaseUrl ?? param.ResUri).ToAbsoluteUrl(src);
                    if (string.IsNullOrWhiteSpace(toUrl))
                    {
                        continue;
                    }
                    // An exclude entry matching anywhere in the resolved address drops the
                    // picture, even when a regex extracted it.
                    if (RunSettings.PictureExcludes.Count > 0)
                    {
                        if (RunSettings.PictureExcludes.Exists(p => toUrl.IsContain(p)))
                        {
                            continue;
                        }
                    }

                    dataModel.PictureLinks.Add(new D16
                    {
                        PictureGuid = Guid.NewGuid(),
                        PageGuid = param.Guid,
                        PageUrl = param.Url,
                        PictureHref = src,
                        PictureUrl = toUrl,
                        HtmlAttribute = attribute,
                        IsReplace = isReplace,
                        PicutureType = 1
                    });
                }
            }
        }

        /// <summary>
        /// Driven only by selectors; srcset values have no raw-HTML or comment source.
        /// </summary>
        internal static void GetPictureUrlSrcset(PageParam param, ref ParseResult dataModel)
        {
            SetBaseHref(ref param);
            if (RunSettings.SrcsetSelectors != null && RunSettings.SrcsetSelectors.Count > 0)
            {
                foreach (SelectorSetting querySelector in RunSettings.SrcsetSelectors)
                {
                    GetPictureUrlDetailSrcset(param, querySelector, ref dataModel);
                }
            }
        }

        /// <summary>
        /// Splits the attribute on commas into candidates, then each candidate on spaces, keeping
        /// the first token as the URL and dropping the descriptor: a.jpg 1x, b.jpg 2x yields a.jpg
        /// and b.jpg.
        /// </summary>
        private static void GetPictureUrlDetailSrcset(PageParam param, SelectorSetting querySelector, ref ParseResult dataModel)
        {
            IEnumerable<HtmlNode> nodes = param.Doc.QuerySelectorAll(querySelector.Selector);

            foreach (HtmlNode node in nodes)
            {
                HtmlAttribute attribute = node.Attributes.FirstOrDefault(attr => attr.Name.IsEqual(querySelector.Attribute));

                if (attribute != null)
                {
                    List<string> srcset = attribute.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                    if (srcset.Count > 0)
                    {
                        foreach (string candidate in srcset)
                        {
                            // Split on spaces with empty entries removed, so the space after each
                            // comma leaves no empty first token.
                            List<string> parts = candidate.Split(new[] { @" " }, StringSplitOptions.RemoveEmptyEntries).ToList();

                            if (parts.Count > 0)
                            {
                                string src = parts[0];

                                if (!string.IsNullOrWhiteSpace(src))
                                {
                                    string toUrl = (param.BaseUrl ?? param.ResUri).ToAbsoluteUrl(src);
                                    if (!string.IsNullOrWhiteSpace(toUrl))
                                    {
                                        if (RunSettings.PictureExcludes.Count > 0)
                                        {
                                            if (RunSettings.PictureExcludes.Exists(p => toUrl.IsContain(p)))
                                            {
                                                // This continue skips only the current candidate;
                                                // the other candidates of the same attribute are
                                                // still checked.
                                                continue;
                                            }
                                        }

                                        // All candidates of one attribute share the same
                                        // HtmlAttribute, so it refers to the whole srcset value,
                                        // and IsReplace stays false.
                                        dataModel.PictureLinks.Add(new D16
                                        {
                                            PictureGuid = Guid.NewGuid(),
                                            PageGuid = param.Guid,
                                            PageUrl = param.Url,
                                            PictureHref = src,
                                            PictureUrl = toUrl,
                                            HtmlAttribute = attribute,
                                            PicutureType = 2
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text of style elements and inline style attributes, each list de-duplicated
        /// with MatchOptions.IgnoreCase. Both are also joined into one stylesheet and handed to CssLinkParser.GetUrls for URL
        /// extraction.
        /// </summary>
        internal static List<string> GetCssDocUrl(PageParam param, ref ParseResult dataModel, DisplayOptionsModel options)
        {
            List<string> styles = new List<string>();
            SetBaseHref(ref param);
            // Blank texts are removed before de-duplication, so an empty element adds nothing.
            List<string> elementCss = param.Doc.QuerySelectorAll(Cx.Ey).Select(p => p.InnerText).Where(p => !p.IsWhiteSpace()).Distinct(MatchOptions.IgnoreCase).ToList();
            styles.AddRange(elementCss);

            // The selector [Cx.Ey] picks elements carrying an attribute of that name, and each
            // element's first attribute named exactly Cx.Ey supplies the value.
            List<string> attributeCss = param.Doc.QuerySelectorAll("[" + Cx.Ey + "]").Select(p => p.Attributes.FirstOrDefault(g => g.Name == Cx.Ey)?.Value).Where(p => !p.IsWhiteSpace()).Distinct(MatchOptions.IgnoreCase).ToList();
            styles.AddRange(attributeCss);

            // GetUrls only reads declarations inside style rules, so attribute values are wrapped
            // in one rule: values color:red and background:url(a.png) become a rule with selector
            // Cx.Sb whose body is color:red;background:url(a.png).
            string cssText = "." + Cx.Sb + "{" + string.Join(@";", attributeCss) + "}";
            List<string> allCss = new List<string>();
            allCss.AddRange(elementCss);
            allCss.Add(cssText);

            // Style blocks and the synthetic rule are joined with line breaks into a single sheet.
            // Relative URLs inside it resolve against the same base as the page.
            Stylesheet doc = Obe.AsStyleSheet(string.Join("\n", allCss));
            // The page's Guid and URL are passed, so every background image and font found here
            // belongs to the page itself.
            CssLinkParser.GetUrls(new SheetParam { Doc = doc, Guid = param.Guid, Url = param.Url, Uri = param.BaseUrl ?? param.ResUri }, ref dataModel, options);

            // The returned list holds the raw element texts and attribute values, not the wrapped
            // rule.
            return styles;
        }

        /// <summary>
        /// Order is selectors, then script tags inside comments when Gv.A19 is set, then raw-HTML
        /// matches, which check Gv.A19 themselves.
        /// </summary>
        internal static void GetScriptUrl(PageParam param, ref ParseResult dataModel)
        {
            SetBaseHref(ref param);
            if (RunSettings.ScriptSelectors != null && RunSettings.ScriptSelectors.Count > 0)
            {
                foreach (SelectorSetting querySelector in RunSettings.ScriptSelectors)
                {
                    GetScriptUrlDetail(param, querySelector, ref dataModel);
                }
            }

            if (Gv.A19)
            {
                GetCommentScriptUrlDetail(param, ref dataModel);
            }

            GetJsMatchLink(param, ref dataModel);
        }

        /// <summary>
        /// Records get ScriptType 3 and no attribute; ScriptHref keeps the raw match while
        /// ScriptUrl comes from the cleaned value, and no domain or exclude filter applies.
        /// </summary>
        private static void GetJsMatchLink(PageParam param, ref ParseResult dataModel)
        {
            if (!Gv.A19)
            {
                return;
            }

            if (RawHtmlPatterns.Scripts == null)
            {
                return;
            }

            List<string> matches = RawHtmlMatcher.Match(param.Html, RawHtmlPatterns.Scripts, MatchKind.Scripts);
            if (matches == null || matches.Count == 0)
            {
                return;
            }

            foreach (string match in matches)
            {
                string cleaned = match.CleanValue();
                string toUrl = (param.BaseUrl ?? param.ResUri).ToAbsoluteUrl(cleaned);
                if (string.IsNullOrWhiteSpace(toUrl))
                {
                    continue;
                }

                dataModel.ScriptLinks.Add(new D10
                {
                    ScriptGuid = Guid.NewGuid(),
                    PageGuid = param.Guid,
                    PageUrl = param.Url,
                    ScriptHref = match,
                    ScriptUrl = toUrl,
                    HtmlAttribute = null,
                    ScriptType = 3,
                    IsReplace = false,
                    IsDownload = false
                });
            }
        }

        /// <summary>
        /// Regex handling as for pictures: only a Go.Wh attribute survives a failed or invalid
        /// pattern, and no exclusion list applies to scripts.
        /// </summary>
        private static void GetScriptUrlDetail(PageParam param, SelectorSetting querySelector, ref ParseResult dataModel)
        {
            IEnumerable<HtmlNode> nodes = param.Doc.QuerySelectorAll(querySelector.Selector);

            foreach (HtmlNode node in nodes)
            {
                HtmlAttribute attribute = node.Attributes.FirstOrDefault(attr => attr.Name.IsEqual(querySelector.Attribute));

                if (attribute != null)
                {
                    string src = attribute.Value;
                    bool isReplace = false;

                    if (!string.IsNullOrWhiteSpace(querySelector.Regex))
                    {
                        try
                        {
                            Regex regex = new Regex(querySelector.Regex);
                            MatchCollection matchs = regex.Matches(src);
                            if (matchs.Count > 0)
                            {
                                src = matchs[0].Value.Trim();
                                isReplace = true;
                            }
                            else
                            {
                                if (!attribute.Name.IsEqual(Go.Wh))
                                {
                                    continue;
                                }
                            }
                        }
                        catch (Exception) { if (!attribute.Name.IsEqual(Go.Wh)) { continue; } }
                    }

                    string toUrl = (param.BaseUrl ?? param.ResUri).ToAbsoluteUrl(src);
                    if (string.IsNullOrWhiteSpace(toUrl))
                    {
                        continue;
                    }

                    dataModel.ScriptLinks.Add(new D10
                    {
                        ScriptGuid = Guid.NewGuid(),
                        PageGuid = param.Guid,
                        PageUrl = param.Url,
                        ScriptHref = src,
                        ScriptUrl = toUrl,
                        HtmlAttribute = attribute,
                        ScriptType = 1,
                        IsReplace = isReplace,
                        IsDownload = false
                    });
                }
            }
        }

        /// <summary>
        /// Searches each comment's InnerHtml with the script-src regex; records keep the comment
        /// node in HtmlNode instead of an attribute and get ScriptType 2.
        /// </summary>
        private static void GetCommentScriptUrlDetail(PageParam param, ref ParseResult dataModel)
        {
            IEnumerable<HtmlNode> comments = CommentLinks.GetComments(param.Doc);
            foreach (HtmlNode comment in comments)
            {
                IEnumerable<string> srcs = CommentLinks.GetCommentScriptSrc(comment.InnerHtml);
                foreach (string src in srcs)
                {
                    string toUrl = (param.BaseUrl ?? param.ResUri).ToAbsoluteUrl(src);
                    if (string.IsNullOrWhiteSpace(toUrl))
                    {
                        continue;
                    }

                    dataModel.ScriptLinks.Add(new D10
                    {
                        ScriptGuid = Guid.NewGuid(),
                        PageGuid = param.Guid,
                        PageUrl = param.Url,
                        ScriptHref = src,
                        ScriptUrl = toUrl,
                        HtmlNode = comment,
                        ScriptType = 2,
                        IsReplace = false,
                        IsDownload = false
                    });
                }
            }
        }

        /// <summary>
        /// Link elements are read only through their Go.Gp attribute. Those marked with a Cx.En
        /// value from RunSettings.PreFileRels are flagged as pre-files.
        /// </summary>
        internal static void GetLinkUrl(PageParam param, ref ParseResult dataModel)
        {
            SetBaseHref(ref param);
            IEnumerable<HtmlNode> nodes = param.Doc.QuerySelectorAll(Cx.Mv);

            foreach (HtmlNode node in nodes)
            {
                HtmlAttribute attribute = node.Attributes.FirstOrDefault(attr => attr.Name == Go.Gp);

                if (attribute != null)
                {
                    bool isPreFile = false;
                    HtmlAttribute rel = node.Attributes.FirstOrDefault(attr => attr.Name == Cx.En);
                    if (rel != null && RunSettings.PreFileRels.IsContains(rel.Value))
                    {
                        isPreFile = true;
                    }

                    string href = attribute.Value;
                    string toUrl = (param.BaseUrl ?? param.ResUri).ToAbsoluteUrl(href);
                    if (string.IsNullOrWhiteSpace(toUrl))
                    {
                        continue;
                    }

                    // Every matched node with a resolvable Go.Gp value is recorded whatever its
                    // Cx.En value; isPreFile only flags it.
                    dataModel.SheetLinks.Add(new D8
                    {
                        LinkGuid = Guid.NewGuid(),
                        PageGuid = param.Guid,
                        PageUrl = param.Url,
                        LinkHref = href,
                        LinkUrl = toUrl,
                        HtmlAttribute = attribute,
                        LinkType = 1,
                        IsPreFile = isPreFile,
                        IsDownload = false
                    });
                }
            }

            // Comment links go in before raw-HTML matches; GetCommentLinkUrl takes dataModel
            // without ref because it only appends.
            if (Gv.A19)
            {
                GetCommentLinkUrl(param, dataModel);
            }

            GetCssMatchLink(param, ref dataModel);
        }

        /// <summary>
        /// Passes MatchKind.Indexes for stylesheets; records get LinkType 3, hold neither node nor
        /// attribute, and keep the raw match as LinkHref.
        /// </summary>
        private static void GetCssMatchLink(PageParam param, ref ParseResult dataModel)
        {
            if (!Gv.A19)
            {
                return;
            }

            if (RawHtmlPatterns.StyleSheets == null)
            {
                return;
            }

            List<string> matches = RawHtmlMatcher.Match(param.Html, RawHtmlPatterns.StyleSheets, MatchKind.Indexes);
            if (matches == null || matches.Count == 0)
            {
                return;
            }

            foreach (string match in matches)
            {
                string cleaned = match.CleanValue();
                string toUrl = (param.BaseUrl ?? param.ResUri).ToAbsoluteUrl(cleaned);
                if (string.IsNullOrWhiteSpace(toUrl))
                {
                    continue;
                }

                dataModel.SheetLinks.Add(new D8
                {
                    LinkGuid = Guid.NewGuid(),
                    PageGuid = param.Guid,
                    PageUrl = param.Url,
                    LinkHref = match,
                    LinkUrl = toUrl,
                    HtmlNode = null,
                    LinkType = 3,
                    IsDownload = false
                });
            }
        }

        /// <summary>
        /// Searches each comment's InnerHtml with the link-href regex; records keep the comment
        /// node and get LinkType 2.
        /// </summary>
        private static void GetCommentLinkUrl(PageParam param, ParseResult dataModel)
        {
            IEnumerable<HtmlNode> comments = CommentLinks.GetComments(param.Doc);
            foreach (HtmlNode comment in comments)
            {
                IEnumerable<string> hrefs = CommentLinks.GetCommentLinkHref(comment.InnerHtml);
                foreach (string href in hrefs)
                {
                    string toUrl = (param.BaseUrl ?? param.ResUri).ToAbsoluteUrl(href);
                    if (string.IsNullOrWhiteSpace(toUrl))
                    {
                        continue;
                    }

                    dataModel.SheetLinks.Add(new D8
                    {
                        LinkGuid = Guid.NewGuid(),
                        PageGuid = param.Guid,
                        PageUrl = param.Url,
                        LinkHref = href,
                        LinkUrl = toUrl,
                        HtmlNode = comment,
                        LinkType = 2,
                        IsDownload = false
                    });
                }
            }
        }

        /// <summary>
        /// Reads the Go.Wh attribute of every node matching Cx.Md, with no selector settings,
        /// regex, comment or raw-HTML source, and no exclusion filter.
        /// </summary>
        internal static void GetFlashUrl(PageParam param, ref ParseResult dataModel)
        {
            SetBaseHref(ref param);
            IEnumerable<HtmlNode> nodes = param.Doc.QuerySelectorAll(Cx.Md);

            foreach (HtmlNode node in nodes)
            {
                HtmlAttribute attribute = node.Attributes.FirstOrDefault(attr => attr.Name == Go.Wh);

                if (attribute != null)
                {
                    string href = attribute.Value;
                    string toUrl = (param.BaseUrl ?? param.ResUri).ToAbsoluteUrl(href);
                    if (string.IsNullOrWhiteSpace(toUrl))
                    {
                        continue;
                    }

                    dataModel.FlashLinks.Add(new D14
                    {
                        FlashGuid = Guid.NewGuid(),
                        PageGuid = param.Guid,
                        PageUrl = param.Url,
                        FlashHref = href,
                        FlashUrl = toUrl,
                        HtmlAttribute = attribute
                    });
                }
            }
        }

        /// <summary>
        /// Files are found only by raw-HTML matching, so nothing is collected unless A19 is set and
        /// RawHtmlPatterns.Files exists.
        /// </summary>
        internal static void GetFileUrl(PageParam param, ref ParseResult dataModel)
        {
            SetBaseHref(ref param);

            GetFileMatchLink(param, ref dataModel);
        }

        /// <summary>
        /// Internal, unlike the other match helpers; called directly it does not run SetBaseHref,
        /// so it resolves against whatever BaseUrl the param already holds.
        /// </summary>
        internal static void GetFileMatchLink(PageParam param, ref ParseResult dataModel)
        {
            if (!Gv.A19)
            {
                return;
            }

            if (RawHtmlPatterns.Files == null)
            {
                return;
            }

            List<string> matches = RawHtmlMatcher.Match(param.Html, RawHtmlPatterns.Files, MatchKind.Files);
            if (matches == null || matches.Count == 0)
            {
                return;
            }

            foreach (string match in matches)
            {
                string cleaned = match.CleanValue();
                string toUrl = (param.BaseUrl ?? param.ResUri).ToAbsoluteUrl(cleaned);
                if (string.IsNullOrWhiteSpace(toUrl))
                {
                    continue;
                }

                // FileHref keeps the raw match and FileUrl the resolved cleaned value; no domain
                // or exclude filter applies.
                dataModel.FileLinks.Add(new D20A
                {
                    FileGuid = Guid.NewGuid(),
                    PageGuid = param.Guid,
                    PageUrl = param.Url,
                    FileHref = match,
                    FileUrl = toUrl,
                    FileType = 1
                });
            }
        }
    }
}
