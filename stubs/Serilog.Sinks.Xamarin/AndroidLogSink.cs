// Stand-in for Serilog.Sinks.Xamarin: the Android log sink (WriteTo.AndroidLog). On this machine the
// device's log is standard error.
using System;
using System.IO;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;
using Serilog.Sinks.Xamarin;

namespace Serilog.Sinks.Xamarin
{
    public class AndroidLogSink : ILogEventSink
    {
        private readonly ITextFormatter _formatter;

        public AndroidLogSink(ITextFormatter formatter)
        {
            _formatter = formatter;
        }

        /// <summary>
        /// All levels go to standard error; the library writes to Android's log at a priority
        /// matching each event's level.
        /// </summary>
        public void Emit(LogEvent logEvent)
        {
            var writer = new StringWriter();
            _formatter.Format(logEvent, writer);
            Console.Error.Write(writer.ToString());
        }
    }
}

namespace Serilog
{
    public static class LoggerConfigurationXamarinExtensions
    {
        public static LoggerConfiguration AndroidLog(this LoggerSinkConfiguration sinkConfiguration, LogEventLevel restrictedToMinimumLevel, string outputTemplate)
        {
            return sinkConfiguration.Sink(new AndroidLogSink(new MessageTemplateTextFormatter(outputTemplate)), restrictedToMinimumLevel);
        }
    }
}
