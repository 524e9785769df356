using System.Collections.Generic;
using Tool.Models;

namespace Tool.Common
{
    /// <summary>
    /// 授权状态
    /// </summary>
    internal class Gv
    {
        /// <summary>
        /// 机器码
        /// </summary>
        internal static string A7 { get; set; }
        internal static string[] A8 { get; set; } = new string[0];
        internal static List<Kls> A9 { get; set; } = new List<Kls>();
        /// <summary>
        /// 授权类型
        /// </summary>
        internal static int A10 { get; set; }
        internal static long A11 { get; set; }
        /// <summary>
        /// 已禁用
        /// </summary>
        internal static bool A15 { get; set; }
        /// <summary>
        /// 已注册功能
        /// </summary>
        internal static bool A19 { get; set; }
        internal static bool? A23 { get; set; }
        /// <summary>
        /// 快速模式
        /// </summary>
        internal static bool G { get; set; }
    }
}
