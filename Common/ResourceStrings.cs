/*
 * Holds three short constant directory-name strings.
 */
namespace Tool.Common
{
    /// <summary>
    /// 目录名
    /// </summary>
    internal class ResourceStrings
    {
        internal const string LazyText030 = @"fl";
        internal const string LazyText033 = @"fm";
        internal const string LazyText067 = @"fo";
    }
}
