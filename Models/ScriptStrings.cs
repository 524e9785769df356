/*
 * Strings gathered per target kind, each list initialised empty: script, picture, stylesheet and
 * page entries.
 */
using System.Collections.Generic;

namespace Tool.Models
{
    /// <summary>
    /// 脚本中的字符串
    /// </summary>
    internal class ScriptStrings
    {
        public List<string> Js { get; set; } = new List<string>();
        public List<string> Picture { get; set; } = new List<string>();
        public List<string> Css { get; set; } = new List<string>();
        public List<string> Page { get; set; } = new List<string>();
    }
}
