/*
 * Carries one progress text in Message, which is null until assigned.
 */
namespace Tool.Models
{
    /// <summary>
    /// 进度信息
    /// </summary>
    internal class ProgressMessage
    {
        public string Message { get; set; }
    }
}
