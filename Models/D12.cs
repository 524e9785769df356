/*
 * Background-image reference: the href as written, its absolute BgImgUrl, and the page or sheet it
 * came from.
 */
using System;

namespace Tool.Models
{
    /// <summary>
    /// 背景图片链接
    /// </summary>
    internal class D12
    {
        public Guid BgImgGuid { get; set; }
        public Guid PageGuid { get; set; }
        public string PageUrl { get; set; }
        public string BgImgHref { get; set; }
        public string BgImgUrl { get; set; }
    }
}
