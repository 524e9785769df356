/*
 * Progress texts for stylesheet parsing and for skipping outputs that already exist.
 */
namespace Tool.Common
{
    /// <summary>
    /// 进度
    /// </summary>
    internal class Tz
    {
        internal const string Hf = @"解析样式表";
        internal const string Eg = @"跳过已存在的文件";
    }
}
