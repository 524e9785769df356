/*
 * Kinds passed to RawHtmlMatcher.Match; PageParser passes Indexes when matching stylesheets.
 */
namespace Tool.Models
{
    /// <summary>
    /// 匹配类型
    /// </summary>
    internal enum MatchKind
    {
        Anchors,
        Images,
        Scripts,
        Indexes,
        Files
    }
}
