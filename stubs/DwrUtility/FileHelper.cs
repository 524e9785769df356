// Stand-in for the DwrUtility library (file reading and deleting), written from its callers in this project.
using System.IO;

namespace DwrUtility
{
    internal static class FileHelper
    {
        internal static string ReadText(string path) => File.ReadAllText(path);

        internal static void DeleteFile(string path, bool force)
        {
            if (!File.Exists(path)) { return; }
            if (force) { File.SetAttributes(path, FileAttributes.Normal); }
            File.Delete(path);
        }
    }
}
