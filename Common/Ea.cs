namespace Tool.Common
{
    /// <summary>
    /// 进度
    /// </summary>
    internal class Ea
    {
        internal const string Jr = @"开始写入";
    }
}
