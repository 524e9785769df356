/*
 * Supplies the two script-link strings CopyWriter puts into page links that have no saved target.
 */
namespace Tool.Common
{
    /// <summary>
    /// 脚本链接
    /// </summary>
    internal class ScriptHrefs
    {
        internal static string WindowOpen() => "javascript:window.open";

        internal static string NoOp() => "javascript:;";
    }
}
