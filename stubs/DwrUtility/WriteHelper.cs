// Stand-in for the DwrUtility library (log file), written from its callers in this project.
using System;
using System.IO;

namespace DwrUtility
{
    internal static class WriteHelper
    {
        private static readonly object Lock = new object();

        internal static void Log(string message, bool withTime)
        {
            var line = withTime ? $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}" : message;
            lock (Lock)
            {
                File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "log.txt"), line + Environment.NewLine);
            }
        }
    }
}
