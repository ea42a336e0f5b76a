// Stand-in for the maker's Axis.Vapix device API: date.cgi on the simulated device. The device
// clock is the PC clock plus the device's offset; reads need a viewer, writes an admin account.
namespace Axis.Vapix.DateAndTime
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class DateClient : IDateClient
    {
        /// <summary>The device's UTC time.</summary>
        public Task<DateTime> GetDateAndTimeAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            return Task.FromResult(DateTime.SpecifyKind(SimulatedDevices.Authorize(device).UtcNow, DateTimeKind.Utc));
        }

        /// <summary>A local or unspecified value is taken as PC local time and stored as UTC.</summary>
        public Task SetDateAndTimeAsync(VapixDevice device, DateTime dateTime, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            simulated.ClockOffset = dateTime.ToUniversalTime() - DateTime.UtcNow;
            return Task.CompletedTask;
        }

        /// <summary>The value is the local time of the device's time zone (taken as the PC's).</summary>
        public Task SetLocalDateAndTimeAsync(VapixDevice device, DateTime dateTime, CancellationToken ct)
            => SetDateAndTimeAsync(device, DateTime.SpecifyKind(dateTime, DateTimeKind.Local), ct);
    }
}
