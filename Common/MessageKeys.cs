/*
 * Holds two fixed user-facing message texts for the authorization checks.
 */
namespace Tool.Common
{
    /// <summary>
    /// 提示
    /// </summary>
    internal class MessageKeys
    {
        internal const string Pl = @"授权已被禁用";
        internal const string Ys = @"授权验证失败";
    }
}
