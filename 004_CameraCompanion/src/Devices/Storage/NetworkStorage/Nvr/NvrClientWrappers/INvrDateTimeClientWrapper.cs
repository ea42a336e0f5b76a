/*
 * Declares the date, time and time-zone operations on an NVR Device, each taking a
 * CancellationToken; NvrDateTimeClientWrapper implements them by forwarding to a date-time client.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.DateAndTime;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrDateTimeClientWrapper
	{
		Task SetDateTimeAsync(Device device, DateTime dateTime, CancellationToken ct);
		Task<string> GetTimeZoneAsync(Device device, CancellationToken ct);
		Task SetTimeZoneAndDaylightSavingAsync(Device device, string timeZone, bool isDaylightSavingEnabled, CancellationToken ct);
		Task<NvrDateAndTime> GetDateTimeAsync(Device device, CancellationToken ct);
	}
}
