/*
 * Reads files or strings as whole text or as lists of trimmed non-empty lines. Both whole-text
 * readers use only the supplied encoding, and both line helpers split on CR and LF, discard blank
 * lines and trim each line.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DwrUtility;

namespace Tool.Common
{
    internal class FileTextReader
    {
        /// <summary>
        /// 根据文件路径读取所有文本 带编码识别
        /// </summary>
        /// <param name="path"></param>
        /// <param name="defaultEncoding"></param>
        /// <returns></returns>
        internal static string ReadAllTextDetected(string path, Encoding defaultEncoding)
        {
            // Reads with the given encoding through File.ReadAllText, which still switches to the
            // file's byte order mark when one is present; it behaves the same as ReadAllText
            // below.
            return File.ReadAllText(path, defaultEncoding);
        }


        /// <summary>
        /// 根据文件路径读取所有文本
        /// </summary>
        /// <param name="path"></param>
        /// <param name="defaultEncoding"></param>
        /// <returns></returns>
        internal static string ReadAllText(string path, Encoding defaultEncoding)
        {
            return File.ReadAllText(path, defaultEncoding);
        }

        /// <summary>
        /// 根据行读取
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        internal static List<string> ReadNonEmptyLines(string path)
        {
            // "a\r\n\r\n  b \n" gives ["a", "b"]: splitting on '\r' and '\n' separately with empty
            // entries removed handles both CRLF and LF files.
            return FileHelper.ReadText(path).Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Where(p => !p.IsWhiteSpace()).Select(p => p.Trim()).ToList();
        }


        /// <summary>
        /// 根据行读取
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        internal static List<string> SplitNonEmptyLines(string s)
        {
            // Same rules as ReadNonEmptyLines for text already in memory; a null s throws.
            return s.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Where(p => !p.IsWhiteSpace()).Select(p => p.Trim()).ToList();
        }
    }
}
