namespace Tool.Common
{
    /// <summary>
    /// 目录名
    /// </summary>
    internal class PathParts
    {
        internal const string Fp = @"t_";
    }
}
