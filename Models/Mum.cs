namespace Tool.Models
{
    /// <summary>
    /// 占位符
    /// </summary>
    internal class Mum
    {
        public string A { get; set; }
        public string B { get; set; }
    }
}
