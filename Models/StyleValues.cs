namespace Tool.Models
{
    /// <summary>
    /// 采集类型开关
    /// </summary>
    internal class StyleValues
    {
        public int A0 { get; set; }
        public bool A1 { get; set; } = true;
        public bool A2 { get; set; } = true;
        public bool A3 { get; set; } = true;
        public bool A4 { get; set; } = true;
        public bool A5 { get; set; } = true;
        public bool A6 { get; set; } = true;
    }
}
