// Stand-in for the maker's Axis.Vapix recorder API: the clock of a simulated recorder (the PC clock
// plus the device's offset) and its Time.* parameters; only recorders answer, with an admin account.
namespace Axis.Vapix.Nvr.DateAndTime
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class DateTimeClient : IDateTimeClient
    {
        public Task<NvrDateAndTime> GetDateTimeAsync(VapixDevice device, CancellationToken ct)
        {
            var recorder = Recorder(device, ct);
            var local = DateTime.SpecifyKind(recorder.UtcNow, DateTimeKind.Utc).ToLocalTime();
            return Task.FromResult(new NvrDateAndTime(local, recorder.GetParameter("Time.POSIXTimeZone"),
                string.Equals(recorder.GetParameter("Time.DST.Enabled"), "yes", StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>A local or unspecified value is taken as PC local time.</summary>
        public Task SetDateTimeAsync(VapixDevice device, DateTime dateTime, CancellationToken ct)
        {
            Recorder(device, ct).ClockOffset = dateTime.ToUniversalTime() - DateTime.UtcNow;
            return Task.CompletedTask;
        }

        public Task SetTimeZoneAndDaylightSavingAsync(VapixDevice device, string timeZone, bool isDaylightSavingEnabled, CancellationToken ct)
        {
            var recorder = Recorder(device, ct);
            recorder.SetParameter("Time.POSIXTimeZone", timeZone);
            recorder.SetParameter("Time.DST.Enabled", isDaylightSavingEnabled ? "yes" : "no");
            return Task.CompletedTask;
        }

        private static SimulatedDevice Recorder(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            if (!simulated.HasCapability("Storage"))
            {
                throw new VapixProtocolException($"{device} is no recorder.");
            }

            return simulated;
        }
    }
}
