using System.Collections.Generic;

namespace Tool.Models
{
    /// <summary>
    /// 随机链接设置
    /// </summary>
    internal class RandomWordSettingsModel
    {
        public bool A { get; set; }
        public List<string> B { get; set; }
        public int C { get; set; }
        public bool D { get; set; }
    }
}
