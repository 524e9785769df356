using System.Collections.Generic;

namespace Tool.Models
{
    /// <summary>
    /// 段落分隔设置
    /// </summary>
    internal class SeparatorSettingsModel
    {
        public bool A { get; set; }
        public List<string> B { get; set; }
        public List<string> C { get; set; }
        public int D { get; set; }
    }
}
