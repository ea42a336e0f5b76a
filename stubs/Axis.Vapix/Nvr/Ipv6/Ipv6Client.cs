// Stand-in for the maker's Axis.Vapix recorder API: IPv6 of a simulated recorder, kept in its
// Network.IPv6.Enabled parameter (off unless set); when on, the recorder has a link-local address
// made from its serial number. Enable and disable answer whether the setting changed.
namespace Axis.Vapix.Nvr.Ipv6
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class Ipv6Client : IIpv6Client
    {
        private const string EnabledParameter = "Network.IPv6.Enabled";

        public Task<NvrIpv6Info> GetIpv6InfoAsync(VapixDevice device, CancellationToken ct, TimeSpan? callTimeout = null)
        {
            var recorder = Recorder(device, ct);
            return Task.FromResult(IsEnabled(recorder)
                ? new NvrIpv6Info(NvrIpv6Status.SupportedAndEnabled, AddressOf(recorder))
                : new NvrIpv6Info(NvrIpv6Status.SupportedAndDisabled, string.Empty));
        }

        public Task<bool> EnableIpv6Async(VapixDevice device, CancellationToken ct) => SetAsync(device, true, ct);

        public Task<bool> DisableIpv6Async(VapixDevice device, CancellationToken ct) => SetAsync(device, false, ct);

        private static Task<bool> SetAsync(VapixDevice device, bool enabled, CancellationToken ct)
        {
            var recorder = Recorder(device, ct);
            bool changed = IsEnabled(recorder) != enabled;
            recorder.SetParameter(EnabledParameter, enabled ? "yes" : "no");
            return Task.FromResult(changed);
        }

        private static bool IsEnabled(SimulatedDevice recorder) =>
            string.Equals(recorder.GetParameter(EnabledParameter), "yes", StringComparison.OrdinalIgnoreCase);

        internal static string AddressOf(SimulatedDevice recorder)
        {
            string serial = (recorder.SerialNumber ?? string.Empty).PadLeft(12, '0');
            return $"fe80::{serial.Substring(0, 4)}:{serial.Substring(4, 4)}:{serial.Substring(8, 4)}".ToLowerInvariant();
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
