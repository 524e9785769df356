using System.Collections.Generic;

namespace Tool.Models
{
    /// <summary>
    /// 链接字典
    /// </summary>
    internal class Dict
    {
        public Dictionary<string, string> A8ObjectUrl { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, D9> A9ObjectUrl { get; set; } = new Dictionary<string, D9>();
        public Dictionary<string, D11> A10ObjectUrl { get; set; } = new Dictionary<string, D11>();
        public Dictionary<string, D17> A11ObjectUrl { get; set; } = new Dictionary<string, D17>();
        public Dictionary<string, D13> A12ObjectUrl { get; set; } = new Dictionary<string, D13>();
        public Dictionary<string, D19> A13ObjectUrl { get; set; } = new Dictionary<string, D19>();
        public Dictionary<string, D15> A14ObjectUrl { get; set; } = new Dictionary<string, D15>();
        public Dictionary<string, D20> A15ObjectUrl { get; set; } = new Dictionary<string, D20>();
        public Dictionary<string, Djs> DjsLink { get; set; } = new Dictionary<string, Djs>();
        public Dictionary<string, Djs> DpicLink { get; set; } = new Dictionary<string, Djs>();
        public Dictionary<string, Djs> DcssLink { get; set; } = new Dictionary<string, Djs>();
    }
}
