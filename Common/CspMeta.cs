using HtmlAgilityPack;

namespace Tool.Common
{
    /// <summary>
    /// 内容安全策略
    /// </summary>
    internal class CspMeta
    {
        /// <summary>
        /// 删除 Content-Security-Policy meta
        /// </summary>
        internal static void Remove(ref HtmlDocument doc)
        {
            foreach (var node in doc.QuerySelectorAll("meta[http-equiv=Content-Security-Policy]")) { node.Remove(); }
        }
    }
}
