using HtmlAgilityPack;

namespace Tool.Common
{
    /// <summary>
    /// 内容安全策略
    /// </summary>
    internal class Taa
    {
        /// <summary>
        /// 删除 Content-Security-Policy meta
        /// </summary>
        internal static void B(ref HtmlDocument doc)
        {
            foreach (var node in doc.QuerySelectorAll("meta[http-equiv=Content-Security-Policy]")) { node.Remove(); }
        }
    }
}
