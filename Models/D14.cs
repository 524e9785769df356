/*
 * Flash reference built by PageParser.GetFlashUrl; HtmlAttribute keeps the source attribute in
 * memory and is excluded from LiteDB storage.
 */
using System;
using HtmlAgilityPack;
using LiteDB;

namespace Tool.Models
{
    /// <summary>
    /// Flash链接
    /// </summary>
    internal class D14
    {
        public Guid FlashGuid { get; set; }
        public Guid PageGuid { get; set; }
        public string PageUrl { get; set; }
        public string FlashHref { get; set; }
        public string FlashUrl { get; set; }
        [BsonIgnore]
        public HtmlAttribute HtmlAttribute { get; set; }
    }
}
