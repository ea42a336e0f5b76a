/*
 * Adapts the app's Device model to the VAPIX NVR date-time client. Each call converts the device
 * into a VAPIX device and then routes the client's task through
 * NvrClientCallsWrapper.AwaitNvrRequestAsync, so every NVR request is awaited the same way.
 * Reading the time zone reuses GetDateTimeAsync and keeps only its TimeZone field, which costs one
 * full date-time request.
 */
namespace CameraCompanion.Wrappers.Vapix.Nvr.DateAndTime.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Vapix.Nvr.DateAndTime;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;

    internal class NvrDateTimeClientWrapper : INvrDateTimeClientWrapper
    {
        private readonly IDateTimeClient dateTimeClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrDateTimeClientWrapper(IDateTimeClient dateTimeClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.dateTimeClient = dateTimeClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task SetDateTimeAsync(Device device, System.DateTime dateTime, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.dateTimeClient.SetDateTimeAsync(vapixDevice, dateTime, ct));
        }

        public async Task<string> GetTimeZoneAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            // The device is checked here because GetDateTimeAsync does not check it itself.
            return (await this.GetDateTimeAsync(device, ct)).TimeZone;
        }

        public async Task SetTimeZoneAndDaylightSavingAsync(Device device, string timeZone, bool isDaylightSavingEnabled, CancellationToken ct)
        {
            // timeZone is checked before device, so when both are invalid the time zone failure is
            // the one raised.
            Parameter.RequiresNotNullOrWhiteSpace(timeZone);
            Parameter.RequiresNotNull(device);

            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.dateTimeClient.SetTimeZoneAndDaylightSavingAsync(vapixDevice, timeZone, isDaylightSavingEnabled, ct));
        }

        public async Task<NvrDateAndTime> GetDateTimeAsync(Device device, CancellationToken ct)
        {
            // Called directly and through GetTimeZoneAsync. The cancellation token reaches only
            // the NVR request, not the device conversion.
            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.dateTimeClient.GetDateTimeAsync(vapixDevice, ct));
        }
    }
}
