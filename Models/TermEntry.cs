/*
 * Pairs a Keyword with the Link associated with it.
 */
namespace Tool.Models
{
    /// <summary>
    /// 关键字
    /// </summary>
    internal class TermEntry
    {
        public string Keyword { get; set; }
        public string Link { get; set; }
    }
}
