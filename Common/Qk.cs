/*
 * Holds a progress-label word, the selector for link elements that have rel, and that attribute's
 * name.
 */
namespace Tool.Common
{
    /// <summary>
    /// 选择器
    /// </summary>
    internal class Qk
    {
        internal const string Ug = @"写入";
        internal const string Lp = @"link[rel]";
        internal const string Qj = @"rel";
    }
}
