/*
 * A Serilog enricher that stamps each log event with the app name and version, and the device
 * name, model, OS version, manufacturer and platform. It also adds the local time zone's base
 * offset and display name and the current UTC time. AddPropertyIfAbsent leaves any property of the
 * same name already on the event untouched.
 */
using Serilog.Core;
using Serilog.Events;
using VelriVik.Common.Providers;
using System;
using Xamarin.Essentials;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.Logging
{
	public class DeviceInfoEnricher : ILogEventEnricher
	{
		public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
		{
			logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("AppName", AppInfo.Name));
			logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("AppVersion", AppInfo.VersionString));
			logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("DeviceName", DeviceInfo.Name));
			logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("DeviceModel", DeviceInfo.Model));
			logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("DeviceVersion", DeviceInfo.VersionString));
			logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("DeviceManufacturer", DeviceInfo.Manufacturer));
			logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("DevicePlatform", DeviceInfo.Platform));
			// BaseUtcOffset is the zone's standard offset and ignores daylight saving time. During
			// summer time it can differ from the offset actually in effect.
			logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("TimezoneOffset", TimeZoneInfo.Local.BaseUtcOffset));
			logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("TimezoneName", TimeZoneInfo.Local.DisplayName));
			logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("UTCTime", SystemTime.UtcNow));
		}
	}
}
