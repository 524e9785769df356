/*
 * Settings with no defaults: Markers and Fillers stay null until assigned, Count is 0 and Enabled
 * false.
 */
using System.Collections.Generic;

namespace Tool.Models
{
    /// <summary>
    /// 段落分隔设置
    /// </summary>
    internal class SeparatorSettingsModel
    {
        public bool Enabled { get; set; }
        public List<string> Markers { get; set; }
        public List<string> Fillers { get; set; }
        public int Count { get; set; }
    }
}
