/*
 * Holds the McId and Ticks values that PageParser compares against a decoded Rif.
 */
namespace Tool.Models
{
    /// <summary>
    /// 机器信息
    /// </summary>
    internal class Ckx
    {
        public string McId { get; set; }
        public long Ticks { get; set; }
    }
}
