/*
 * Tells whether this run's temp folder, the one Main deletes unless -c is given, is on disk.
 */
using System.IO;
using Tool.Common;

namespace Tool.Service
{
    internal class TempFolder
    {
        /// <summary>
        /// 本次缓存目录是否存在
        /// </summary>
        internal static bool Exists() => Directory.Exists(RunSettings.TempRoot + AppState.TempSaveDir);
    }
}
