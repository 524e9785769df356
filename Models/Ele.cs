namespace Tool.Models
{
    /// <summary>
    /// 匹配类型
    /// </summary>
    internal enum Ele
    {
        Anchors,
        Images,
        Scripts,
        Indexes,
        Files
    }
}
