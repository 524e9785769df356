using System;
using System.Text.RegularExpressions;

namespace Tool.Common
{
    /// <summary>
    /// 匹配选项
    /// </summary>
    internal class MatchOptions
    {
        internal static readonly StringComparer Sc = StringComparer.OrdinalIgnoreCase;

        internal static readonly RegexOptions Sic = RegexOptions.IgnoreCase;
    }
}
