/*
 * Device clock contract: read a device's date and time, or set it through either of two setters,
 * one of them for local time, each cancellable.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.Wrappers.Vapix.DateAndTime
{
    public interface IDateClientWrapper
    {
        Task SetDateAndTimeAsync(Device device, DateTime dateTime, CancellationToken ct);
        Task SetLocalDateAndTimeAsync(Device device, DateTime dateTime, CancellationToken ct);
        Task<DateTime> GetDateAndTimeAsync(Device device, CancellationToken ct);
    }
}
