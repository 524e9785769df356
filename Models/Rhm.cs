using System;

namespace Tool.Models
{
    /// <summary>
    /// 样式表链接替换
    /// </summary>
    internal class Rhm
    {
        internal Rhm(string href, string link, Guid pageGuid, Te type)
        {
            Href = href;
            Link = link;
            PageGuid = pageGuid;
            Type = type;
        }

        public string Href { get; }
        public string Link { get; }
        public Guid PageGuid { get; }
        public Te Type { get; }
    }
}
