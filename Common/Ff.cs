namespace Tool.Common
{
    /// <summary>
    /// 脚本链接
    /// </summary>
    internal class Ff
    {
        internal static string A1() => "javascript:window.open";

        internal static string A3() => "javascript:;";
    }
}
