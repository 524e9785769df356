/*
 * Downloadable file result; FileUrlGuid and IsDown extend the shared ResultItem fields.
 */
using System;

namespace Tool.Models
{
    /// <summary>
    /// 文件
    /// </summary>
    internal class D20 : ResultItem
    {
        public Guid FileUrlGuid { get; set; }
        public bool IsDown { get; set; }
    }
}
