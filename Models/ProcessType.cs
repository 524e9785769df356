/*
 * Values start at Fa = 0 and rise by one per member, ending at Gm = 11.
 */
namespace Tool.Models
{
    /// <summary>
    /// 采集模式
    /// </summary>
    internal enum ProcessType
    {
        Fa = 0,
        Fi,
        Fj,
        Fk,
        Fc,
        Fl,
        Fm,
        Fo,
        Zip,
        Gf,
        YanMan,
        Gm
    }
}
