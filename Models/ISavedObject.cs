/*
 * Members shared by saved objects: the source URL plus final and temporary file path and name, and
 * extension; ResultItem implements it.
 */
namespace Tool.Models
{
    /// <summary>
    /// 保存对象
    /// </summary>
    internal interface ISavedObject
    {
        string ObjectUrl { get; set; }
        string FilePath { get; set; }
        string FileName { get; set; }
        string TempFilePath { get; set; }
        string TempFileName { get; set; }
        string FileExtensionName { get; set; }
    }
}
