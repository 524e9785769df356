/*
 * Download file kinds numbered 1 to 4, so default zero matches none.
 */
namespace Tool.Models
{
    /// <summary>
    /// 下载文件类型
    /// </summary>
    internal enum FileKind
    {
        Paa = 1,
        Sc,
        Sp,
        Ckb
    }
}
