// Stand-in for the maker's Axis.Vapix device API: the NTP client API on the simulated device, kept in
// its Time.SyncSource, Time.ObtainFromDHCP and Time.NTP.Server parameters ("0.0.0.0" is no server).
namespace Axis.Vapix.Ntp
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class NtpClient : INtpClient
    {
        private const string NoServer = "0.0.0.0";

        public Task<NtpClientInfo> GetNtpInfoAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device);
            var servers = (simulated.GetParameter("Time.NTP.Server") ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(server => server != NoServer)
                .ToList();
            var source = string.Equals(simulated.GetParameter("Time.ObtainFromDHCP"), "yes", StringComparison.OrdinalIgnoreCase) ? NtpServersSource.DHCP : NtpServersSource.Static;
            var syncSource = simulated.GetParameter("Time.SyncSource");
            var enabled = syncSource == null ? source == NtpServersSource.DHCP || servers.Count > 0 : string.Equals(syncSource, "NTP", StringComparison.OrdinalIgnoreCase);
            return Task.FromResult(new NtpClientInfo(enabled, source, servers, new List<string>()));
        }

        public Task SetNtpClientConfigurationAsync(VapixDevice device, bool enabled, NtpServersSource serversSource, IReadOnlyList<string> staticServers, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            simulated.SetParameter("Time.SyncSource", enabled ? "NTP" : "None");
            simulated.SetParameter("Time.ObtainFromDHCP", serversSource == NtpServersSource.DHCP ? "yes" : "no");
            simulated.SetParameter("Time.NTP.Server", staticServers.Count > 0 ? string.Join(",", staticServers) : NoServer);
            return Task.CompletedTask;
        }
    }
}
