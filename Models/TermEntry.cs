namespace Tool.Models
{
    /// <summary>
    /// 关键字
    /// </summary>
    internal class TermEntry
    {
        public string A { get; set; }
        public string B { get; set; }
    }
}
