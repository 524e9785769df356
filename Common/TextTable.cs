/*
 * Holds three constant directory-name strings, among them temp and images.
 */
namespace Tool.Common
{
    /// <summary>
    /// 目录名
    /// </summary>
    internal class TextTable
    {
        internal const string TextOmega = @"temp";
        internal const string TextEta = @"fk";
        internal const string TextTheta = @"images";
    }
}
