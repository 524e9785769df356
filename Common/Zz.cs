/*
 * Holds the target attribute name and its _blank and _self values, used when CopyWriter adjusts
 * link targets.
 */
namespace Tool.Common
{
    /// <summary>
    /// 打开方式
    /// </summary>
    internal class Zz
    {
        internal const string Oj = @"target";
        internal const string Oo = @"_blank";
        internal const string Dx = @"_self";
    }
}
