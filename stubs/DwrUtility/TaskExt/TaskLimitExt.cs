// Stand-in for the DwrUtility library (runs work items with a limited number at once), written from its callers in this project.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DwrUtility.TaskExt
{
    internal static class TaskLimitExt
    {
        internal static void RunTaskLimited<T>(this List<T> list, int n, Action<int, T> action, TaskMessage<T> message)
        {
            Run(list, n, 0, false, action, message);
        }

        internal static void RunTaskLimitedBatchProcessing<T>(this List<T> list, int n, int spaceMs, bool isDelay, Action<T> action, Action<List<T>> batchAction, TaskMessage<T> message)
        {
            Run(list, n, spaceMs, isDelay, (id, item) => action(item), message);
            batchAction?.Invoke(list);
        }

        private static void Run<T>(List<T> list, int n, int spaceMs, bool isDelay, Action<int, T> action, TaskMessage<T> message)
        {
            message?.Start?.Invoke();
            int started = 0, done = 0;
            using (var gate = new SemaphoreSlim(Math.Max(1, n)))
            {
                var tasks = new List<Task>();
                for (var i = 0; i < list.Count; i++)
                {
                    if (isDelay && i > 0) { Thread.Sleep(spaceMs); }
                    gate.Wait();
                    var id = i;
                    var item = list[i];
                    tasks.Add(Task.Run(() =>
                    {
                        try
                        {
                            var s = Interlocked.Increment(ref started);
                            try { action(id, item); }
                            catch (Exception ex) { WriteHelper.Log(ex.ToString(), true); }
                            message?.Processed?.Invoke(id, item, Interlocked.Increment(ref done), s);
                        }
                        finally { gate.Release(); }
                    }));
                }

                Task.WaitAll(tasks.ToArray());
            }
        }
    }
}
