/*
 * Builds the global Serilog logger once, writing to App Center and to the Android log at
 * Information and above. Every event is tagged with SourceContext "Hermes".
 */
using LiteDB;
using Serilog;
using Serilog.Sink.AppCenter;
using Serilog.Sinks.Xamarin;
using VelriVik.Common.Enums;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;

namespace ProjectHermes.Droid.Helpers
{
    public static class LoggingHelper
    {
        public static void ConfigureLogging()
        {
            // Serilog's default logger is Logger.None, so any logger assigned earlier is kept and
            // repeated calls do nothing.
            if (Log.Logger != Serilog.Core.Logger.None)
            {
                return;
            }

            Log.Logger = new LoggerConfiguration().WithMobileAppConfiguration(Environment.QA, new Serilog.Core.LoggingLevelSwitch(Serilog.Events.LogEventLevel.Information))
             .WriteTo.AppCenterSink()
             .WriteTo.AndroidLog(Serilog.Events.LogEventLevel.Information, "[{Level}] {Message:l}{NewLine:l}{Exception:l}")
             .Enrich.WithProperty("SourceContext", "Hermes", false)
             .CreateLogger();
        }
    }
}
