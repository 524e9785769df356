using System;
using System.Data.SqlTypes;

namespace Tool.Common
{
    /// <summary>
    /// 通用方法
    /// </summary>
    internal static class Obe
    {
        /// <summary>
        /// 按 SQL Server 的顺序比较 GUID
        /// </summary>
        internal static SqlGuid ToSqlGui(this Guid id) => new SqlGuid(id);

        /// <summary>
        /// 忽略大小写比较
        /// </summary>
        internal static bool IsEqual(this string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}
