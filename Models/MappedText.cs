/*
 * Text in Html together with its MapEntry list, which starts empty rather than null.
 */
using System.Collections.Generic;

namespace Tool.Models
{
    /// <summary>
    /// 替换结果
    /// </summary>
    internal class MappedText
    {
        public string Html { get; set; }
        public List<MapEntry> Entries { get; set; } = new List<MapEntry>();
    }
}
