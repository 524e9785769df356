/*
 * Progress message texts for page parsing; the numbered placeholders are filled by string.Format.
 */
namespace Tool.Common
{
    /// <summary>
    /// 进度
    /// </summary>
    internal class Tw
    {
        internal const string Ak = @"开始解析页面";
        internal const string Pm = @"读取页面列表";
        internal const string Li = @"页面批次 {0}/{1}";
        internal const string At = @"解析页面 {0}-{1}/{2} {3}";
        internal const string Jf = @"授权检查未通过: {0}";
    }
}
