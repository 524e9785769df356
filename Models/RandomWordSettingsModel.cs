/*
 * Settings with no defaults: Links stays null until assigned, Count is 0 and both flags false.
 */
using System.Collections.Generic;

namespace Tool.Models
{
    /// <summary>
    /// 随机链接设置
    /// </summary>
    internal class RandomWordSettingsModel
    {
        public bool Enabled { get; set; }
        public List<string> Links { get; set; }
        public int Count { get; set; }
        public bool NewWindow { get; set; }
    }
}
