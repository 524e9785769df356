/*
 * Picture reference; PicutureType records its source in PageParser (1 selector attribute, 2 srcset
 * candidate, 3 raw-HTML match), and IsReplace marks a regex-extracted value.
 */
using System;
using HtmlAgilityPack;
using LiteDB;

namespace Tool.Models
{
    /// <summary>
    /// 图片链接
    /// </summary>
    internal class D16
    {
        public Guid PictureGuid { get; set; }
        public Guid PageGuid { get; set; }
        public string PageUrl { get; set; }
        public string PictureHref { get; set; }
        public string PictureUrl { get; set; }
        [BsonIgnore]
        public HtmlAttribute HtmlAttribute { get; set; }
        public bool IsReplace { get; set; }
        public int PicutureType { get; set; }
    }
}
