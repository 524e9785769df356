/*
 * Holds message texts, link templates and patterns for parsing site addresses out of text.
 */
namespace Tool.Common
{
    /// <summary>
    /// 文本
    /// </summary>
    internal class StringTable
    {
        internal const string TextValue001 = @"删除正则格式错误";
        internal const string TextValue002 = @"target=""_blank""";
        internal const string TextValue003 = @"<a href=""{0}""{1}>{2}</a>";
        internal const string TextValue004 = @"</body>";
        internal const string TextValue005 = @"网址[:：]\s*";
        internal const string TextValue006 = @"域名[:：]\s*";
        internal const string TextValue007 = @"^\s*(https?://)?(www\.)?|/.*$";
    }
}
