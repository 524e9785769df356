/*
 * Holds the shared case-insensitive string comparer and regex option.
 */
using System;
using System.Text.RegularExpressions;

namespace Tool.Common
{
    /// <summary>
    /// 匹配选项
    /// </summary>
    internal class MatchOptions
    {
        /// <summary>
        /// Ordinal comparison matches raw characters ignoring case, so the result does not change
        /// with the machine's culture.
        /// </summary>
        internal static readonly StringComparer IgnoreCase = StringComparer.OrdinalIgnoreCase;

        internal static readonly RegexOptions IgnoreCaseRegex = RegexOptions.IgnoreCase;
    }
}
