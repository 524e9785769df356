/*
 * Switches for which object kinds are collected, all on by default; PictureDepth has no
 * initialiser, so it starts at 0.
 */
namespace Tool.Models
{
    /// <summary>
    /// 采集类型开关
    /// </summary>
    internal class StyleValues
    {
        public int PictureDepth { get; set; }
        public bool BgImgs { get; set; } = true;
        public bool StyleSheets { get; set; } = true;
        public bool Scripts { get; set; } = true;
        public bool Fonts { get; set; } = true;
        public bool Flash { get; set; } = true;
        public bool Pictures { get; set; } = true;
    }
}
