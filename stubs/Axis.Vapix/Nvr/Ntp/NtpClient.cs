// Stand-in for the maker's Axis.Vapix recorder API: a simulated recorder keeps its time server in
// the Time.NTP.Server parameter (empty when none is set); only recorders answer, with an admin account.
namespace Axis.Vapix.Nvr.Ntp
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class NtpClient : INtpClient
    {
        public Task SetNtpServerAsync(VapixDevice device, string ntpAddress, CancellationToken ct)
        {
            Recorder(device, ct).SetParameter("Time.NTP.Server", ntpAddress);
            return Task.CompletedTask;
        }

        public Task<string> GetNtpServerAsync(VapixDevice device, CancellationToken ct)
        {
            return Task.FromResult(Recorder(device, ct).GetParameter("Time.NTP.Server") ?? string.Empty);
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
