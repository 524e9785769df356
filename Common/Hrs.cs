namespace Tool.Common
{
    /// <summary>
    /// 授权状态
    /// </summary>
    internal class Hrs
    {
        internal static bool C => !Gv.A15;
    }
}
