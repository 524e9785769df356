// Stand-in for the DwrUtility library (progress callbacks of the task helpers), written from its callers in this project.
using System;

namespace DwrUtility.TaskExt
{
    internal class TaskMessage<T>
    {
        /// <summary>
        /// 开始
        /// </summary>
        internal Action Start { get; set; }

        /// <summary>
        /// 完成一项: 序号, 项, 已完成数, 已开始数
        /// </summary>
        internal Action<int, T, int, int> Processed { get; set; }
    }
}
