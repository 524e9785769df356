using DwrUtility;

namespace Tool.Handler
{
    /// <summary>
    /// 未保存页面的链接
    /// </summary>
    internal class Cdi
    {
        /// <summary>
        /// 替换值, 空时不替换
        /// </summary>
        internal static string D { get; set; } = "";

        internal static bool B(out string d, out bool isR)
        {
            d = D;
            isR = D.IsStartsWith("javascript:");
            return !D.IsWhiteSpace();
        }
    }
}
