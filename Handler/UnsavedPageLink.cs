/*
 * TryGet hands out the static Value, flags whether it starts with javascript:, and succeeds only
 * when Value is not whitespace.
 */
using DwrUtility;

namespace Tool.Handler
{
    /// <summary>
    /// 未保存页面的链接
    /// </summary>
    internal class UnsavedPageLink
    {
        /// <summary>
        /// 替换值, 空时不替换
        /// </summary>
        internal static string Value { get; set; } = "";

        internal static bool TryGet(out string value, out bool isScript)
        {
            value = Value;
            isScript = Value.IsStartsWith("javascript:");
            return !Value.IsWhiteSpace();
        }
    }
}
