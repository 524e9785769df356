/*
 * Holds a format string that joins two path parts and names a SaveDir.txt file under them.
 */
namespace Tool.Common
{
    /// <summary>
    /// 目录名
    /// </summary>
    internal class StringResources
    {
        internal const string Text71 = @"{0}{1}/SaveDir.txt";
    }
}
