/*
 * Carries nineteen values with no logic: eight strings, three integers and eight booleans. With no
 * initialisers, strings start null, numbers 0 and flags false.
 */
namespace Tool.Models
{
    /// <summary>
    /// 界面参数
    /// </summary>
    internal class ProcessingInput
    {
        public string A11 { get; set; }
        public string E1 { get; set; }
        public string F1 { get; set; }
        public int F2 { get; set; }
        public bool F3 { get; set; }
        public string G1 { get; set; }
        public int J1 { get; set; }
        public bool J3 { get; set; }
        public bool J4 { get; set; }
        public bool J5 { get; set; }
        public bool J6 { get; set; }
        public bool J7 { get; set; }
        public bool J8 { get; set; }
        public string Q1 { get; set; }
        public string Q2 { get; set; }
        public int Q3 { get; set; }
        public bool R7 { get; set; }
        public string R8 { get; set; }
        public string R9 { get; set; }
    }
}
