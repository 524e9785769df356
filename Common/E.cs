using System.Collections.Generic;
using Tool.Models;

namespace Tool.Common
{
    /// <summary>
    /// 采集设置
    /// </summary>
    internal class E
    {
        internal static bool A1 { get; set; }
        internal static List<string> A2 { get; set; } = new List<string>();
        internal static List<string> A3 { get; set; } = new List<string>();
        internal static List<D4> B3 { get; set; } = new List<D4> { new D4 { Selector = "a", Attribute = Go.Gp } };
        internal static List<D4> B4 { get; set; } = new List<D4> { new D4 { Selector = "img", Attribute = Go.Wh } };
        internal static List<D4> B5 { get; set; } = new List<D4> { new D4 { Selector = "img", Attribute = "srcset" }, new D4 { Selector = "source", Attribute = "srcset" } };
        internal static List<D4> C1 { get; set; } = new List<D4> { new D4 { Selector = "script", Attribute = Go.Wh } };
        /// <summary>
        /// 保存目录
        /// </summary>
        internal static string D4 { get; set; }
        /// <summary>
        /// 缓存目录
        /// </summary>
        internal static string D5 { get; set; }
        internal static string D6 { get; set; }
        internal static List<string> E5 { get; set; } = new List<string>();
        internal static List<string> G4 { get; set; } = new List<string> { "#", "javascript:", "mailto:", "tel:", "data:" };
        internal static List<string> G7 { get; set; } = new List<string> { "preload", "prefetch", "dns-prefetch", "preconnect", "modulepreload" };
        internal static bool G8 { get; set; }
        internal static ProcessType G9 { get; set; }
        internal static bool G17 { get; set; }
    }
}
