/*
 * Accumulator that parser methods append to: link lists hold references as found in pages and
 * sheets, object lists hold items to download, and Maps indexes objects by URL. Every list starts
 * empty, so appending needs no null checks.
 */
using System.Collections.Generic;

namespace Tool.Models
{
    /// <summary>
    /// 解析结果
    /// </summary>
    internal class ParseResult
    {
        public List<D8> SheetLinks { get; set; } = new List<D8>();
        public List<D10> ScriptLinks { get; set; } = new List<D10>();
        public List<D12> BgImgLinks { get; set; } = new List<D12>();
        public List<D16> PictureLinks { get; set; } = new List<D16>();
        public List<D18> FontLinks { get; set; } = new List<D18>();
        public List<D14> FlashLinks { get; set; } = new List<D14>();
        public List<D7> PageLinks { get; set; } = new List<D7>();
        public List<D6> Pages { get; set; } = new List<D6>();
        /// <summary>
        /// ReadLinkedSheets indexes this list by ObjectUrl and only reads links whose URL is
        /// present; new import sheets are added here too.
        /// </summary>
        public List<D9> Sheets { get; set; } = new List<D9>();
        public List<D11> Scripts { get; set; } = new List<D11>();
        public List<D17> Pictures { get; set; } = new List<D17>();
        public List<D13> BgImgs { get; set; } = new List<D13>();
        public List<D19> Fonts { get; set; } = new List<D19>();
        public List<D15> Flashes { get; set; } = new List<D15>();
        public List<D20> Files { get; set; } = new List<D20>();
        public List<D20A> FileLinks { get; set; } = new List<D20A>();
        public UrlMaps Maps { get; set; } = new UrlMaps();
        public List<ScriptLink> ScriptPageLinks { get; set; } = new List<ScriptLink>();
    }
}
