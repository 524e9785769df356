/*
 * Holds a settable comparer for file links, defaulting to ordinal case-insensitive comparison.
 */
using System;

namespace Tool.Common
{
    /// <summary>
    /// 文件链接比较
    /// </summary>
    internal class FileMatchOptions
    {
        internal static StringComparer Comparer { get; set; } = MatchOptions.IgnoreCase;
    }
}
