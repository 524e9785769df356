namespace Tool.Models
{
    /// <summary>
    /// 脚本
    /// </summary>
    internal class D11 : ResultItem
    {

    }
}
