/*
 * Process-wide crawl settings in static properties, read by the parsers and writers during a run.
 * Each selector setting pairs a CSS selector with the attribute that holds the URL; the defaults
 * cover a href, img src, img and source srcset, and script src.
 */
using System.Collections.Generic;
using Tool.Models;

namespace Tool.Common
{
    /// <summary>
    /// 采集设置
    /// </summary>
    internal class RunSettings
    {
        /// <summary>
        /// When set, CopyWriter turns a page link with no saved copy into a window.open script call
        /// with the absolute URL.
        /// </summary>
        internal static bool OpenUnsavedInWindow { get; set; }
        internal static List<string> PageIncludes { get; set; } = new List<string>();
        internal static List<string> PictureExcludes { get; set; } = new List<string>();
        internal static List<SelectorSetting> PageSelectors { get; set; } = new List<SelectorSetting> { new SelectorSetting { Selector = "a", Attribute = Go.Gp } };
        internal static List<SelectorSetting> PictureSelectors { get; set; } = new List<SelectorSetting> { new SelectorSetting { Selector = "img", Attribute = Go.Wh } };
        /// <summary>
        /// Two entries, since srcset can appear on both img and source elements.
        /// </summary>
        internal static List<SelectorSetting> SrcsetSelectors { get; set; } = new List<SelectorSetting> { new SelectorSetting { Selector = "img", Attribute = "srcset" }, new SelectorSetting { Selector = "source", Attribute = "srcset" } };
        internal static List<SelectorSetting> ScriptSelectors { get; set; } = new List<SelectorSetting> { new SelectorSetting { Selector = "script", Attribute = Go.Wh } };
        /// <summary>
        /// 保存目录
        /// </summary>
        internal static string SaveRoot { get; set; }
        /// <summary>
        /// 缓存目录
        /// </summary>
        internal static string TempRoot { get; set; }
        internal static string DownloadRoot { get; set; }
        internal static List<string> PageExcludes { get; set; } = new List<string>();
        /// <summary>
        /// Value prefixes that mark an attribute as not a fetchable link.
        /// </summary>
        internal static List<string> NonLinkPrefixes { get; set; } = new List<string> { "#", "javascript:", "mailto:", "tel:", "data:" };
        /// <summary>
        /// rel values of link elements that CopyWriter removes from pages when Gv.A19 is set.
        /// </summary>
        internal static List<string> PreFileRels { get; set; } = new List<string> { "preload", "prefetch", "dns-prefetch", "preconnect", "modulepreload" };
        internal static bool FileListTakesPictures { get; set; }
        /// <summary>
        /// ProcessType.Zip here turns on ZipMode, which makes the writers rewrite absolute URLs of
        /// crawled hosts to root-relative ones.
        /// </summary>
        internal static ProcessType Mode { get; set; }
        internal static bool ImagesTakeBgImgs { get; set; }
    }
}
