/*
 * Input to PageParser methods: parsed document and raw Html, page Guid and URL, and the resolution
 * base, where BaseUrl takes precedence over ResUri.
 */
using System;
using HtmlAgilityPack;

namespace Tool.Models
{
    /// <summary>
    /// 页面参数
    /// </summary>
    internal class PageParam
    {
        public HtmlDocument Doc { get; set; }
        public string Html { get; set; }
        public Guid Guid { get; set; }
        public string Url { get; set; }
        public Uri ResUri { get; set; }
        public Uri BaseUrl { get; set; }
    }
}
