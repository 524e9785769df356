/*
 * Writes messages through WriteHelper.Log and keeps every passed exception in a shared static
 * list.
 */
using System.Collections.Generic;
using DwrUtility;

namespace Tool.Common
{
    /// <summary>
    /// 日志输出
    /// </summary>
    internal class Logger
    {
        /// <summary>
        /// 处理采集异常
        /// </summary>
        internal static List<System.Exception> Exceptions = new List<System.Exception>();

        internal static void Log(object message, System.Exception ex = null)
        {
            // The list only grows, and nothing here clears it.
            if (ex != null) { Exceptions.Add(ex); }
            if (ex == null)
            {
                WriteHelper.Log(message.ToString(), true);
                return;
            }

            // With an exception, the message and the exception text go on separate lines of one
            // entry.
            WriteHelper.Log($"{message}\r\n{ex}", true);
        }
    }
}
