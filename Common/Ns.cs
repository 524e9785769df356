/*
 * Names the integers 0 through 9 as constants; CopyWriter combines them into index positions,
 * substring offsets and numeric thresholds.
 */
namespace Tool.Common
{
    /// <summary>
    /// 索引常量
    /// </summary>
    internal class Ns
    {
        internal const int O = 0;
        internal const int I = 1;
        internal const int W = 2;
        internal const int E = 3;
        internal const int R = 4;
        internal const int T = 5;
        internal const int Y = 6;
        internal const int U = 7;
        internal const int Q = 8;
        internal const int P = 9;
    }
}
