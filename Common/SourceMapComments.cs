using System.Text.RegularExpressions;

namespace Tool.Common
{
    /// <summary>
    /// 脚本 source map
    /// </summary>
    internal class SourceMapComments
    {
        private static readonly Regex SourceMap = new Regex(@"//[#@]\s*sourceMappingURL=[^\r\n]*|/\*[#@]\s*sourceMappingURL=[\s\S]*?\*/");

        /// <summary>
        /// 删除 sourceMappingURL 注释
        /// </summary>
        internal static string Remove(string js) => SourceMap.Replace(js, "");
    }
}
