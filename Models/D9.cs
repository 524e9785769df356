/*
 * Stylesheet result; LinkUrlGuid points back to the LinkGuid of the D8 link that produced it.
 */
using System;

namespace Tool.Models
{
    /// <summary>
    /// 样式表
    /// </summary>
    internal class D9 : ResultItem
    {
        public Guid LinkUrlGuid { get; set; }
    }
}
