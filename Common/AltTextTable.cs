/*
 * Holds regex patterns and format templates for keyword links: tag patterns for head, script,
 * style, title and anchor blocks, plus link and join formats.
 */
namespace Tool.Common
{
    /// <summary>
    /// 关键字链接
    /// </summary>
    internal class AltTextTable
    {
        /// <summary>
        /// The doubled braces survive a first string.Format with the URL as a literal {0}, which a
        /// second format fills with the link text.
        /// </summary>
        internal const string AltTextBriar = @"<a href=""{0}"">{{0}}</a>";
        internal const string AltTextCobble = @"<[^>]+>";
        internal const string AltTextDrift = @"<head\b[^>]*>[\s\S]*?</head>";
        internal const string AltTextEbb = @"<script\b[^>]*>[\s\S]*?</script>";
        internal const string AltTextFern = @"<style\b[^>]*>[\s\S]*?</style>";
        internal const string AltTextJade = @"<title\b[^>]*>[\s\S]*?</title>";
        internal const string AltTextGlade = @"<a\b[^>]*>[\s\S]*?</a>";
        internal const string AltTextHeath = @"{0}{1}";
        /// <summary>
        /// Formats its argument between literal braces, e.g. a Guid with N gives 32 hex digits
        /// wrapped in { }.
        /// </summary>
        internal const string AltTextIsle = @"{{{0:N}}}";
    }
}
