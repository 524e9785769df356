namespace Tool.Common
{
    /// <summary>
    /// 进度
    /// </summary>
    internal class Bp
    {
        internal const string Ia = @"采集页面链接";
    }
}
