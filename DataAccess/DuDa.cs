namespace Tool.DataAccess
{
    /// <summary>
    /// 链接和对象
    /// </summary>
    internal class DuDa : LiteDa
    {
        protected override string FileName => "du.db";
    }
}
