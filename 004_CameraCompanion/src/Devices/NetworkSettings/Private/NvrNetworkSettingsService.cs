/*
 * Reads a device's IPv4 and IPv6 settings and turns IPv6 on. Each call chooses between two device
 * APIs. When the "network-settings" API is available at the minimum version, the network info from
 * that API is read and a bridge device is inspected. Otherwise the separate IPv4 and IPv6 client
 * wrappers are used. Each public method repeats the availability check, so the choice follows
 * whatever the device reports at call time. Enabling IPv6 first reads the current status and
 * writes a change only when IPv6 is supported but disabled.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.NetworkSettings.NetworkAddress;
using CameraCompanion.Devices.NetworkSettings.NetworkAddress.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Ipv6;
using CameraCompanion.Wrappers.Vapix.Nvr.Ipv4;
using CameraCompanion.Wrappers.Vapix.NetworkSettings;
using CameraCompanion.Wrappers.Vapix.NetworkSettings.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Ipv6.Private;
using Axis.Vapix.NetworkSettings.Parameters;
using Axis.Vapix.NetworkSettings.Types;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.NetworkSettings.Responses;

namespace CameraCompanion.Devices.NetworkSettings.Private
{
    internal sealed class NvrNetworkSettingsService : INvrNetworkSettingsService
    {
        /// <summary>
        /// Minimum version handed to the availability check; when the check fails, the fallback
        /// wrappers are used.
        /// </summary>
        private static readonly Version MinNetworkSettingsVersion = new Version(1, 6);

        /// <summary>
        /// Name of the bridge interface whose IPv6 settings are read and written when the
        /// network-settings API is used.
        /// </summary>
        private const string BridgeId = "br0";

        private readonly INvrIpv6ClientWrapper nvrIpv6ClientWrapper;

        private readonly INvrIpv4ClientWrapper nvrIpv4ClientWrapper;

        private readonly INetworkSettingsClientWrapper networkSettingsClientWrapper;

        private readonly IApiService apiService;

        public NvrNetworkSettingsService(INvrIpv6ClientWrapper nvrIpv6ClientWrapper, INvrIpv4ClientWrapper nvrIpv4ClientWrapper, INetworkSettingsClientWrapper networkSettingsClientWrapper, IApiService apiService)
        {
            this.nvrIpv6ClientWrapper = nvrIpv6ClientWrapper;
            this.nvrIpv4ClientWrapper = nvrIpv4ClientWrapper;
            this.networkSettingsClientWrapper = networkSettingsClientWrapper;
            this.apiService = apiService;
        }

        public async Task<Ipv6Info> GetIpv6InfoAsync(Device device, CancellationToken ct)
        {
            if (await apiService.IsApiAvailableAsync(device, "network-settings", ct, MinNetworkSettingsVersion).ConfigureAwait(false))
            {
                Log.Debug($"Using {nameof(NetworkSettingsClientWrapper)} to get the IPv6 info for device {device}.");

                var networkInfo = await networkSettingsClientWrapper.GetNetworkInfoAsync(device, ct).ConfigureAwait(false);
                
                return CreateIpv6Info(networkInfo);
            }

            Log.Debug($"Using {nameof(NvrIpv6ClientWrapper)} to get the IPv6 info for device {device}.");

            return await nvrIpv6ClientWrapper.GetIpv6InfoAsync(device, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true when IPv6 is already enabled or was just enabled, and false when the status
        /// is unknown or a non-fatal error occurs.
        /// </summary>
        public async Task<bool> EnableIpv6Async(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            try
            {
                if (await apiService.IsApiAvailableAsync(device, "network-settings", ct, MinNetworkSettingsVersion).ConfigureAwait(false))
                {
                    Log.Debug($"Using {nameof(NetworkSettingsClientWrapper)} to enable IPv6 on {device}.");

                    return await EnableIpv6UsingNetworkSettingsAsync(device, ct);
                }

                Log.Debug($"Using {nameof(NvrIpv6ClientWrapper)} to enable IPv6 on {device}.");

                return await EnableIpv6UsingFallbackApiAsync(device, ct);
            }
            catch (Axis.Vapix.VapixException e) when (e is Axis.Vapix.InvalidCredentialsException || e is Axis.Vapix.UserSetupRequiredException)
            {
                Log.Warn($"Exception: {e}.");
                throw;
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                Log.Warn($"Failed to enable IPv6 status for {device}. {e}.");
            }

            return false;
        }

        public async Task<Ipv4Info> GetIpv4InfoAsync(Device device, CancellationToken ct)
        {
            
            if (await apiService.IsApiAvailableAsync(device, "network-settings", ct, MinNetworkSettingsVersion).ConfigureAwait(false))
            {
                var networkInfo = await networkSettingsClientWrapper.GetNetworkInfoAsync(device, ct).ConfigureAwait(false);

                if (TryCreateIpv4Configuration(networkInfo, out var ipv4Info))
                {
                    return ipv4Info;
                }

                // Unlike the IPv6 lookup, which returns an unknown result, a bridge without a
                // usable IPv4 address is treated as an error here.
                throw new Axis.Vapix.VapixProtocolException(FormattableString.Invariant($"Unable to find matching IPv4 configuration for {device}"));
            }

            var ipv4Configuration = await nvrIpv4ClientWrapper.GetIpv4ConfigurationAsync(device, ct).ConfigureAwait(false);
            
            return new Ipv4Info(ipv4Configuration.Address, ipv4Configuration.SubnetMask, ipv4Configuration.DhcpEnabled);
        }

        private static bool TryCreateIpv4Configuration(NetworkInfoDto networkInfo, out Ipv4Info ipv4Info)
        {
            // Takes the first bridge device of any name, while CreateIpv6Info looks up the bridge
            // by the name br0.
            var bridgeDevice = networkInfo.Devices.OfType<BridgeDeviceDto>().FirstOrDefault();

            // Only static or DHCP-assigned addresses count. If there is no bridge or no such
            // address, the method returns false and the caller throws.
            var address = bridgeDevice?.Ipv4.Addresses.FirstOrDefault(a => a.Origin == IpAddressOriginType.Static || a.Origin == IpAddressOriginType.Dhcp);
            if (address == null)
            {
                ipv4Info = null;
                return false;
            }

            // The prefix length becomes a dotted mask, for example 24 becomes 255.255.255.0. The
            // DHCP flag comes from the bridge's configuration mode, not from the address origin.
            var subnetMask = NetworkAddressHelper.ToSubnetMask(address.PrefixLength);
            ipv4Info = new Ipv4Info(address.Address, subnetMask, bridgeDevice.Ipv4.ConfigurationMode == IpAddressConfigurationModeType.Dhcp);
            return true;
        }

        private async Task<bool> EnableIpv6UsingNetworkSettingsAsync(Device device, CancellationToken ct)
        {
            var networkInfo = await networkSettingsClientWrapper.GetNetworkInfoAsync(device, ct).ConfigureAwait(false);

            Ipv6Info ipv6Info = CreateIpv6Info(networkInfo);

            if (ipv6Info.Ipv6Status == Ipv6Status.SupportedAndEnabled)
            {
                Log.Debug($"IPv6 already enabled on {device}.");
                return true;
            }
            else if (ipv6Info.Ipv6Status == Ipv6Status.SupportedAndDisabled)
            {
                Log.Info($"Enabling IPv6 on {device}.");
                // Requests IPv6 on br0; true is returned as soon as the call completes, without
                // reading the status again.
                var parameters = new SetIPv6AddressConfigurationParameters(BridgeId, true);
                await networkSettingsClientWrapper.SetIPv6ConfigurationAsync(device, parameters, ct).ConfigureAwait(false);
                return true;
            }

            // An unknown status, for example when there is no br0 bridge or it has no IPv6
            // section, returns false and changes nothing.
            return false;
        }

        private async Task<bool> EnableIpv6UsingFallbackApiAsync(Device device, CancellationToken ct)
        {
            Log.Info($"Getting IPv6 info for {device}.");
            var ipv6Info = await nvrIpv6ClientWrapper.GetIpv6InfoAsync(device, ct).ConfigureAwait(false);
            if (ipv6Info.Ipv6Status == Ipv6Status.SupportedAndEnabled)
            {
                Log.Debug($"IPv6 already enabled on {device}.");
                return true;
            }
            else if (ipv6Info.Ipv6Status == Ipv6Status.SupportedAndDisabled)
            {
                Log.Info($"Enabling IPv6 on {device}.");
                // On this path the result of the wrapper's own enable call is returned, not a
                // fixed true.
                return await nvrIpv6ClientWrapper.EnableIpv6Async(device, ct).ConfigureAwait(false);
            }

            return false;
        }

        private static Ipv6Info CreateIpv6Info(NetworkInfoDto networkInfo)
        {
            var bridgeDevices = networkInfo.Devices.OfType<BridgeDeviceDto>().ToList();
            // A duplicate only produces a warning; the lookup below still selects by the exact
            // name br0 using ordinal comparison.
            if (bridgeDevices.Count > 1)
            {
                Log.Warn($"Multiple bridge devices found. Using first available bridge.");
            }

            var bridgeDevice = bridgeDevices.FirstOrDefault(b => b.Name.Equals(BridgeId, StringComparison.Ordinal));
            if (bridgeDevice is null)
            {
                return Ipv6Info.Unknown;
            }

            // Only the first non-blank static IPv6 address is reported; when there is none, the
            // address becomes an empty string.
            var address = bridgeDevice.Ipv6?.Addresses.FirstOrDefault(d => !string.IsNullOrWhiteSpace(d.Address) && d.Origin == IpAddressOriginType.Static)?.Address;
            var status = Ipv6Status.Unknown;
            // A null IPv6 section leaves the status Unknown; otherwise the Enabled flag selects
            // enabled or disabled.
            if (bridgeDevice.Ipv6 != null)
            {
                status = bridgeDevice.Ipv6.Enabled ? Ipv6Status.SupportedAndEnabled : Ipv6Status.SupportedAndDisabled;
            }

            return new Ipv6Info(status, address ?? string.Empty);
        }
    }
}
