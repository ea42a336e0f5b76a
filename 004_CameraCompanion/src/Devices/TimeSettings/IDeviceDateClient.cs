/*
 * Reads and writes a device's clock, with separate setters for a plain date and time and for a
 * local date and time.
 */
namespace CameraCompanion.Devices.TimeSettings
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IDeviceDateClient
    {
        Task SetDateAndTimeAsync(Device device, DateTime dateTime, CancellationToken ct);
        Task SetLocalDateAndTimeAsync(Device device, DateTime dateTime, CancellationToken ct);
        Task<DateTime> GetDateAndTimeAsync(Device device, CancellationToken ct);
    }
}
