/*
 * Pairs an original Value with its Placeholder text; MappedText keeps a list of these.
 */
namespace Tool.Models
{
    /// <summary>
    /// 占位符
    /// </summary>
    internal class MapEntry
    {
        public string Value { get; set; }
        public string Placeholder { get; set; }
    }
}
