/*
 * Stores collections in du.db in the run's temp folder through the LiteDa logic.
 */
namespace Tool.DataAccess
{
    /// <summary>
    /// 链接和对象
    /// </summary>
    internal class UrlDa : LiteDa
    {
        protected override string FileName => "du.db";
    }
}
