namespace Tool.Models
{
    /// <summary>
    /// 选择器
    /// </summary>
    internal class D4
    {
        public string Selector { get; set; }
        public string Attribute { get; set; }
        public string Regex { get; set; }
    }
}
