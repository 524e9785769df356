namespace Tool.Common
{
    /// <summary>
    /// 提示
    /// </summary>
    internal class Sg
    {
        internal const string Em = @"授权验证失败";
    }
}
