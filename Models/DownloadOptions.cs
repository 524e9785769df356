/*
 * Holds download settings; Timeout is 30 unless a caller assigns another value.
 */
namespace Tool.Models
{
    /// <summary>
    /// 下载参数
    /// </summary>
    internal class DownloadOptions
    {
        public int Timeout { get; set; } = 30;
    }
}
