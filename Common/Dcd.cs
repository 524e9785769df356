/*
 * Keeps one process-wide pass flag, set through B, and A appends a trial notice comment to
 * non-blank HTML while that flag is false.
 */
using DwrUtility;

namespace Tool.Common
{
    /// <summary>
    /// 试用提示
    /// </summary>
    internal class Dcd
    {
        /// <summary>
        /// Defaults to false until B is called, so before then A marks every non-blank page.
        /// </summary>
        private static bool Passed { get; set; }

        /// <summary>
        /// 保存授权检查结果
        /// </summary>
        internal static void B(bool passed) => Passed = passed;

        /// <summary>
        /// 未通过时在页面末尾加一行试用提示
        /// </summary>
        internal static string A(string html) => Passed || html.IsWhiteSpace() ? html : html + "\r\n<!-- 试用版生成 -->";
    }
}
