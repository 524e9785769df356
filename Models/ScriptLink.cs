/*
 * Three strings, a Link, its JsUrl and a Path; UrlMaps keys these by string.
 */
namespace Tool.Models
{
    /// <summary>
    /// 脚本中的链接
    /// </summary>
    internal class ScriptLink
    {
        public string Link { get; set; }
        public string JsUrl { get; set; }
        public string Path { get; set; }
    }
}
