using System.Collections.Generic;
using System.Linq;

namespace Tool.Common
{
    /// <summary>
    /// 随机取值
    /// </summary>
    internal class ListHelpers
    {
        /// <summary>
        /// 1 到 n 的随机数
        /// </summary>
        internal static int RandomCount(int n) => Cof.Rd.Next(1, n + 1);

        /// <summary>
        /// 随机取 k 项
        /// </summary>
        internal static List<T> RandomItems<T>(List<T> list, int k) => list.OrderBy(p => Cof.Rd.Next()).Take(k).ToList();
    }
}
