/*
 * Both members default to UTF-8; setting one does not update the other.
 */
using System.Text;

namespace Tool.Models
{
    /// <summary>
    /// 请求参数
    /// </summary>
    internal class RequestContext
    {
        public Encoding FileEncoding { get; set; } = Encoding.UTF8;
        public string FileEncodingName { get; set; } = "utf-8";
    }
}
