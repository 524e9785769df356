/*
 * Lookup tables keyed by URL string, one per object kind, each created empty. PagesByUrl maps to
 * plain strings, the result tables map to the shared result record so one URL resolves to one
 * object, and the last three map to ScriptLink records. Keys use the default case-sensitive
 * ordinal comparer, so URLs differing only in case are separate entries.
 */
using System.Collections.Generic;

namespace Tool.Models
{
    /// <summary>
    /// 链接字典
    /// </summary>
    internal class UrlMaps
    {
        public Dictionary<string, string> PagesByUrl { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, D9> SheetsByUrl { get; set; } = new Dictionary<string, D9>();
        public Dictionary<string, D11> ScriptsByUrl { get; set; } = new Dictionary<string, D11>();
        public Dictionary<string, D17> PicturesByUrl { get; set; } = new Dictionary<string, D17>();
        public Dictionary<string, D13> BgImgsByUrl { get; set; } = new Dictionary<string, D13>();
        public Dictionary<string, D19> FontsByUrl { get; set; } = new Dictionary<string, D19>();
        public Dictionary<string, D15> FlashesByUrl { get; set; } = new Dictionary<string, D15>();
        public Dictionary<string, D20> FilesByUrl { get; set; } = new Dictionary<string, D20>();
        public Dictionary<string, ScriptLink> ScriptLinks { get; set; } = new Dictionary<string, ScriptLink>();
        public Dictionary<string, ScriptLink> PictureLinks { get; set; } = new Dictionary<string, ScriptLink>();
        public Dictionary<string, ScriptLink> CssLinks { get; set; } = new Dictionary<string, ScriptLink>();
    }
}
