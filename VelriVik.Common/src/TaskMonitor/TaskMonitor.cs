using System;
using System.Threading.Tasks;

namespace VelriVik.Common.TaskMonitor
{
    /// <summary>
    /// Fire and forget: the work starts on the caller's thread and is never awaited. A failure goes
    /// to TaskMonitorConfiguration.ErrorHandler and never back to the caller; a cancelled task is
    /// not a failure.
    /// </summary>
    public class TaskMonitor : ITaskMonitor
    {
        private TaskMonitor()
        {
        }

        public static TaskMonitor Create(Func<Task> taskFactory)
        {
            Task task;

            try
            {
                task = taskFactory();
            }
            catch (Exception exception)
            {
                // A factory that throws before its first await is reported like a faulted task.
                task = Task.FromException(exception);
            }

            return Create(task);
        }

        public static TaskMonitor Create(Task task)
        {
            var taskMonitor = new TaskMonitor();

            task?.ContinueWith(
                t => taskMonitor.OnFaulted(t.Exception),
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);

            return taskMonitor;
        }

        private void OnFaulted(AggregateException aggregateException)
        {
            var exception = aggregateException.InnerExceptions.Count == 1
                ? aggregateException.InnerException
                : aggregateException;

            TaskMonitorConfiguration.ErrorHandler?.Invoke(this, exception.Message, exception);
        }
    }
}
