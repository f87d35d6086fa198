using System.Threading.Tasks;
using log4net;

namespace DorriNo.Common.Logging
{
    public static class TaskExtensions
    {
        /// <summary>
        /// For a task nobody awaits: logs its exception, naming the context, when it fails.
        /// </summary>
        public static Task LogOnFaulted(this Task task, string context)
        {
            return task.ContinueWith(t => LogManager.GetLogger(typeof(TaskExtensions)).Error($"{context} failed", t.Exception),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
