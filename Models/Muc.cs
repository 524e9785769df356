using System.Collections.Generic;

namespace Tool.Models
{
    /// <summary>
    /// 替换结果
    /// </summary>
    internal class Muc
    {
        public string Html { get; set; }
        public List<Mum> Mums { get; set; } = new List<Mum>();
    }
}
