/*
 * Same shape as D6: the ResultItem fields plus a PageGuid and Depth value.
 */
using System;

namespace Tool.Models
{
    /// <summary>
    /// 下载的页面或文件
    /// </summary>
    internal class D60 : ResultItem
    {
        public Guid PageGuid { get; set; }
        public int Depth { get; set; }
    }
}
