/*
 * Holds five settable pattern strings for raw page source, for anchors, scripts, stylesheets,
 * pictures and files; each starts as null.
 */
namespace Tool.Common
{
    /// <summary>
    /// 注册用户的源码匹配正则
    /// </summary>
    internal class RawHtmlPatterns
    {
        internal static string Anchors { get; set; }
        internal static string Scripts { get; set; }
        internal static string StyleSheets { get; set; }
        internal static string Pictures { get; set; }
        internal static string Files { get; set; }
    }
}
