namespace Tool.Common
{
    /// <summary>
    /// 注册用户的源码匹配正则
    /// </summary>
    internal class Tol
    {
        internal static string Ga { get; set; }
        internal static string Gb { get; set; }
        internal static string Gc { get; set; }
        internal static string Gd { get; set; }
        internal static string Ge { get; set; }
    }
}
