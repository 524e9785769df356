namespace Tool.Models
{
    /// <summary>
    /// 进度信息
    /// </summary>
    internal class D22
    {
        public string Message { get; set; }
    }
}
