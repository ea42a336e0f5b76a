/*
 * Reads and writes an NVR's clock through the device: date and time, time zone, and daylight
 * saving. Daylight saving is set in the same call as the time zone. Every call is cancellable.
 */
using System;
using CameraCompanion.Storage.Datasource;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.DateAndTime;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrDateTimeService
	{
		Task SetDateTimeAsync(Device device, DateTime dateTime, CancellationToken ct);
		Task<string> GetTimeZoneAsync(Device device, CancellationToken ct);
		Task SetTimeZoneAndDaylightSavingAsync(Device device, string timeZone, bool isDaylightSavingEnabled, CancellationToken ct);
		Task<NvrDateAndTime> GetDateTimeAsync(Device device, CancellationToken ct);
	}
}
