/*
 * Holds tag and attribute names for style, link and embed handling, plus a custom inline-style
 * marker name.
 */
namespace Tool.Common
{
    /// <summary>
    /// 标签名
    /// </summary>
    internal class Cx
    {
        internal const string Ey = @"style";
        internal const string Mv = @"link";
        internal const string En = @"rel";
        internal const string Md = @"embed";
        internal const string Sb = @"tool-inline-style";
    }
}
