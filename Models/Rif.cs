/*
 * Token payload PageParser decodes; a differing McId or an End not later than Ckx.Ticks fails the
 * check.
 */
namespace Tool.Models
{
    /// <summary>
    /// 授权信息
    /// </summary>
    internal class Rif
    {
        public string McId { get; set; }
        public long End { get; set; }
    }
}
