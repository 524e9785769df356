/*
 * PageParser queries Selector, reads Attribute, and when Regex is non-blank keeps that pattern's
 * first match instead of the whole value.
 */
namespace Tool.Models
{
    /// <summary>
    /// 选择器
    /// </summary>
    internal class SelectorSetting
    {
        public string Selector { get; set; }
        public string Attribute { get; set; }
        public string Regex { get; set; }
    }
}
