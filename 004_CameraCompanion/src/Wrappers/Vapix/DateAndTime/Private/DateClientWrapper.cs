/*
 * Adapts the app's Device model to the VAPIX date client. Each method checks the device, converts
 * it to a VAPIX device asynchronously on every call, and then passes dateTime and the cancellation
 * token unchanged to the matching date client method. The difference between setting date and time
 * and setting local date and time lies entirely in the date client. Errors from conversion or the
 * client reach the caller as they are.
 */
namespace CameraCompanion.Wrappers.Vapix.DateAndTime.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Vapix.DateAndTime;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices;

    internal class DateClientWrapper : IDateClientWrapper
    {
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IDateClient dateClient;

        public DateClientWrapper(IToVapixDeviceConverter toVapixDeviceConverter, IDateClient dateClient)
        {
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.dateClient = dateClient;
        }

        public async Task SetDateAndTimeAsync(Device device, DateTime dateTime, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            // The token is not passed to the conversion, so cancellation only affects the client
            // request.
            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await this.dateClient.SetDateAndTimeAsync(vapixDevice, dateTime, ct);
        }

        public async Task SetLocalDateAndTimeAsync(Device device, DateTime dateTime, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await this.dateClient.SetLocalDateAndTimeAsync(vapixDevice, dateTime, ct);
        }

        public async Task<DateTime> GetDateAndTimeAsync(Device device, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
            return await this.dateClient.GetDateAndTimeAsync(vapixDevice, ct);
        }
    }
}
