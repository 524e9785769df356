/*
 * Holds three short constant directory-name strings used when building paths.
 */
namespace Tool.Common
{
    /// <summary>
    /// 目录名
    /// </summary>
    internal class FileNamePrefixes
    {
        internal const string Bi = @"site";
        internal const string Ee = @"fi";
        internal const string Py = @"fj";
    }
}
