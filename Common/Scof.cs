using System;

namespace Tool.Common
{
    /// <summary>
    /// 文件链接比较
    /// </summary>
    internal class Scof
    {
        internal static StringComparer ScFile { get; set; } = MatchOptions.Sc;
    }
}
