using System;
using System.Diagnostics;

namespace VelriVik.Common.TaskMonitor
{
    public static class TaskMonitorConfiguration
    {
        /// <summary>
        /// The built-in handler writes to the trace output, so failures are seen even before the
        /// app sets its own handler.
        /// </summary>
        private static readonly Action<ITaskMonitor, string, Exception> DefaultErrorHandler =
            (taskMonitor, message, exception) => Trace.WriteLine($"TaskMonitor error - {message}: {exception}");

        public static Action<ITaskMonitor, string, Exception> ErrorHandler { get; set; } = DefaultErrorHandler;

        public static bool HasDefaultErrorHandler => ErrorHandler == DefaultErrorHandler;
    }
}
