/*
 * Exposes an NVR's date, time, time zone and daylight-saving setting. Each call first turns the
 * Device into a VAPIX device through the converter, then calls the date-time client, with failures
 * translated by NvrClientCallsWrapper. The time zone has no client call of its own: it is read
 * from the full date-and-time result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Nvr.DateAndTime;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
	internal class NvrDateTimeClientWrapper : INvrDateTimeClientWrapper
	{
		private readonly IDateTimeClient dateTimeClient;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;

		public NvrDateTimeClientWrapper(IDateTimeClient dateTimeClient, IToVapixDeviceConverter toVapixDeviceConverter)
		{
			this.dateTimeClient = dateTimeClient;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
		}

		public async Task SetDateTimeAsync(Device device, DateTime dateTime, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);

			// Conversion is awaited first because the client call needs the resulting VAPIX
			// device, so the request task is only created after it.
			var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

			await NvrClientCallsWrapper.AwaitNvrRequestAsync(dateTimeClient.SetDateTimeAsync(vapixDevice, dateTime, ct));
		}

		public async Task<string> GetTimeZoneAsync(Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);

			// Fetches the whole NvrDateAndTime through GetDateTimeAsync, so reading the zone costs
			// one full date-time request and fails with the same NVR exceptions.
			var dateAndTime = await GetDateTimeAsync(device, ct);
			return dateAndTime.TimeZone;
		}
		
		public async Task SetTimeZoneAndDaylightSavingAsync(Device device, string timeZone,
			bool isDaylightSavingEnabled, CancellationToken ct)
		{
			// The time zone must not be null or whitespace, and it is checked before the device.
			Parameter.RequiresNotNullOrWhiteSpace(timeZone);
			Parameter.RequiresNotNull(device);

			var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

			await NvrClientCallsWrapper.AwaitNvrRequestAsync(dateTimeClient.SetTimeZoneAndDaylightSavingAsync(vapixDevice, timeZone, isDaylightSavingEnabled, ct));
		}

		public async Task<NvrDateAndTime> GetDateTimeAsync(Device device, CancellationToken ct)
		{
			var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

			return await NvrClientCallsWrapper.AwaitNvrRequestAsync(dateTimeClient.GetDateTimeAsync(vapixDevice, ct));
		}
	}
}
