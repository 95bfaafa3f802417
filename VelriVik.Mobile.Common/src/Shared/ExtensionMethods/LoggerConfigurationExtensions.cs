/*
 * Adds the app's shared Serilog setup to a logger configuration: log-context properties, a fixed
 * Environment property, properties from DeviceInfoEnricher, and a minimum level taken from a
 * switch that can be changed while the app runs.
 */
using Serilog;
using Serilog.Core;
using VelriVik.Common.Enums;
using VelriVik.Mobile.Common.Shared.Infrastructure.Logging;
using Environment = VelriVik.Common.Enums.Environment;

namespace VelriVik.Mobile.Common.Shared.ExtensionMethods
{
    public static class LoggerConfigurationExtensions
    {
        public static LoggerConfiguration WithMobileAppConfiguration(this LoggerConfiguration config,
            Environment environment, LoggingLevelSwitch loggingLevelSwitch)
        {
            return config
                .Enrich.FromLogContext()
                .Enrich.WithProperty("Environment", environment)
                .Enrich.With<DeviceInfoEnricher>()
                .MinimumLevel.ControlledBy(loggingLevelSwitch);
        }
    }
}
