namespace Tool.DataAccess
{
    /// <summary>
    /// 下载的页面和文件
    /// </summary>
    internal class DtDa : LiteDa
    {
        protected override string FileName => "dt.db";
    }
}
