/*
 * Holds process-wide static state shared across the tool: the current input model, a request
 * context, host lists and the save-directory formats. ParsedEntries is rebuilt from
 * CurrentInput.A11 on every read and is not cached, so changes to the input show up at once.
 */
using System.Collections.Generic;
using System.Linq;
using DwrUtility;
using Tool.Models;

namespace Tool.Common
{
    /// <summary>
    /// 初始简单数据
    /// </summary>
    internal class AppState
    {
        /// <summary>
        /// 界面参数
        /// </summary>
        internal static ProcessingInput CurrentInput { get; set; } = new ProcessingInput();

        /// <summary>
        /// 请求数据
        /// </summary>
        internal static RequestContext RequestModel { get; set; } = new RequestContext();

        /// <summary>
        /// 采集站点域名
        /// </summary>
        internal static List<string> Hosts { get; set; } = new List<string>();

        /// <summary>
        /// 本次保存目录格式
        /// </summary>
        internal static string SaveDir { get; set; }

        /// <summary>
        /// 缓存目录格式
        /// </summary>
        internal static string TempSaveDir { get; set; }

        /// <summary>
        /// 目录
        /// </summary>
        internal static List<KeyValue> ParsedEntries
        {
            get
            {
                // Returns null, not an empty list, when Gv.A19 is false or the text is blank, so
                // callers must check for null.
                if (!Gv.A19) { return null; }
                var text = CurrentInput.A11;
                if (text.IsWhiteSpace()) { return null; }
                var ls = text.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
                var kvs = new List<KeyValue>();
                foreach (var line in ls)
                {
                    // Only the first '|' splits a line, so "a|b|c" gives Key "a" and Value "b|c";
                    // lines without '|' or with a blank side are dropped, and duplicate keys are
                    // kept.
                    var index = line.IndexOf('|');
                    if (index > -1)
                    {
                        var key = line.Substring(0, index);
                        var value = line.Substring(index + 1, line.Length - index - 1);
                        if (!key.IsWhiteSpace() && !value.IsWhiteSpace())
                        {
                            kvs.Add(new KeyValue { Key = key, Value = value });
                        }
                    }
                }

                return kvs;
            }
        }

        /// <summary>
        /// Lookups compare through the MatchOptions.IgnoreCase comparer, unlike the plain Hosts
        /// list above.
        /// </summary>
        internal static HashSet<string> HostSet = new HashSet<string>(MatchOptions.IgnoreCase);
    }
}
