namespace Tool.Common
{
    /// <summary>
    /// 比较用的键值对
    /// </summary>
    internal record Pair<TA, TB>(TA A, TB B);
}
