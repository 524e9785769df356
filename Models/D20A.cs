/*
 * File reference built by PageParser.GetFileMatchLink, which stores the raw match as FileHref and
 * sets FileType to 1.
 */
using System;

namespace Tool.Models
{
    /// <summary>
    /// 文件链接
    /// </summary>
    internal class D20A
    {
        public Guid FileGuid { get; set; }
        public Guid PageGuid { get; set; }
        public string PageUrl { get; set; }
        public string FileHref { get; set; }
        public string FileUrl { get; set; }
        public int FileType { get; set; }
    }
}
