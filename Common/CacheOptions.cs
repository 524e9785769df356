/*
 * Holds one global flag that makes the writers skip outputs a previous run already saved.
 */
namespace Tool.Common
{
    /// <summary>
    /// 继续上次采集
    /// </summary>
    internal class CacheOptions
    {
        internal static bool ContinueLastRun { get; set; }
    }
}
