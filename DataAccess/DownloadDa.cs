/*
 * Stores collections in dt.db in the run's temp folder through the LiteDa logic.
 */
namespace Tool.DataAccess
{
    /// <summary>
    /// 下载的页面和文件
    /// </summary>
    internal class DownloadDa : LiteDa
    {
        protected override string FileName => "dt.db";
    }
}
