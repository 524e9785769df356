/*
 * Page result: the ResultItem fields plus a PageGuid and a Depth value.
 */
using System;

namespace Tool.Models
{
    /// <summary>
    /// 页面
    /// </summary>
    internal class D6 : ResultItem
    {
        public Guid PageGuid { get; set; }
        public int Depth { get; set; }
    }
}
