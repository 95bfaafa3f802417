// Stand-in for Serilog.Sink.AppCenter: the AppCenter log sink (WriteTo.AppCenterSink), handing events to the
// AppCenter stand-in: those with an exception to Crashes.TrackError, the rest to Analytics.TrackEvent.
using System.Linq;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog.Sink.AppCenter
{
    public class AppCenterSink : ILogEventSink
    {
        public void Emit(LogEvent logEvent)
        {
            var properties = logEvent.Properties.ToDictionary(property => property.Key, property => property.Value.ToString());
            if (logEvent.Exception != null)
            {
                Crashes.TrackError(logEvent.Exception, properties);
            }
            else
            {
                Analytics.TrackEvent(logEvent.RenderMessage(), properties);
            }
        }
    }

    public static class LoggerConfigurationAppCenterExtensions
    {
        public static LoggerConfiguration AppCenterSink(this LoggerSinkConfiguration sinkConfiguration)
        {
            return sinkConfiguration.Sink(new AppCenterSink());
        }
    }
}
