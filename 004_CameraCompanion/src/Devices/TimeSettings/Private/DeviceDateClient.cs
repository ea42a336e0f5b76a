/*
 * Sets and reads a device's clock through the VAPIX date client. Each method checks that the
 * Device is not null, awaits its conversion to a VapixDevice, and forwards the DateTime and
 * cancellation token unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.DateAndTime;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.TimeSettings.Private
{
    internal class DeviceDateClient : IDeviceDateClient
    {
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IDateClient dateClient;

        public DeviceDateClient(IToVapixDeviceConverter toVapixDeviceConverter, IDateClient dateClient)
        {
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.dateClient = dateClient;
        }

        public async Task SetDateAndTimeAsync(Device device, DateTime dateTime, CancellationToken ct)
        {
            // The null check runs before conversion, so a null device fails with the contract
            // error rather than inside the converter.
            device.RequiresNotNull(nameof(device));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await dateClient.SetDateAndTimeAsync(vapixDevice, dateTime, ct);
        }

        public async Task SetLocalDateAndTimeAsync(Device device, DateTime dateTime, CancellationToken ct)
        {
            device.RequiresNotNull(nameof(device));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // Same steps as SetDateAndTimeAsync, but the call ends in the date client's local-time
            // setter; the DateTime is passed on with no conversion here.
            await dateClient.SetLocalDateAndTimeAsync(vapixDevice, dateTime, ct);
        }

        public async Task<DateTime> GetDateAndTimeAsync(Device device, CancellationToken ct)
        {
            device.RequiresNotNull(nameof(device));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            return await dateClient.GetDateAndTimeAsync(vapixDevice, ct);
        }
    }
}
