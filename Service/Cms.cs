using System.IO;
using Tool.Common;

namespace Tool.Service
{
    internal class Cms
    {
        /// <summary>
        /// 本次缓存目录是否存在
        /// </summary>
        internal static bool Cdi() => Directory.Exists(E.D5 + AppState.TempSaveDir);
    }
}
