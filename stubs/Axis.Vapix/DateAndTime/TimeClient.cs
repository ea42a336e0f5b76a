// Stand-in for the maker's Axis.Vapix device API: the time-service API on the simulated device,
// answered from its clock offset and its Time.* parameters.
namespace Axis.Vapix.DateAndTime
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class TimeClient : ITimeClient
    {
        public Task<DateTimeInfo> GetDateTimeInfoAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device);
            var utc = DateTime.SpecifyKind(simulated.UtcNow, DateTimeKind.Utc);
            return Task.FromResult(new DateTimeInfo(utc, utc.ToLocalTime(), simulated.GetParameter("Time.POSIXTimeZone")));
        }

        public Task SetDateTimeAsync(VapixDevice device, DateTime utcDateTime, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            SimulatedDevices.Authorize(device, UserGroup.Admin).ClockOffset = utcDateTime.ToUniversalTime() - DateTime.UtcNow;
            return Task.CompletedTask;
        }

        public Task SetPosixTimeZoneAsync(VapixDevice device, string posixTimeZone, bool isDaylightSavingsEnabled, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            simulated.SetParameter("Time.POSIXTimeZone", posixTimeZone);
            simulated.SetParameter("Time.DST.Enabled", isDaylightSavingsEnabled ? "yes" : "no");
            return Task.CompletedTask;
        }
    }
}
