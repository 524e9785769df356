/*
 * Holds the attribute names base, href and src; RunSettings uses href and src in its default
 * selectors.
 */
namespace Tool.Common
{
    /// <summary>
    /// 属性名
    /// </summary>
    internal class Go
    {
        internal const string Fv = @"base";
        internal const string Gp = @"href";
        internal const string Wh = @"src";
    }
}
