/*
 * Keeps two caches that map each NVR's IPv4 address to its IPv6 address and back. The caches are
 * filled from Bonjour discovery events, from on-demand discovery passes when a lookup misses, and
 * from direct IPv6 queries to the NVR. Preparing an NVR for IPv6 storage follows this path: read
 * its IPv6 status, turn IPv6 on if it is supported but disabled, poll for the new address, and
 * rediscover the device if polling gives nothing.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Reactive.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using CameraCompanion.Common.Service.Cache;
    using CameraCompanion.Devices.Discovery;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.Ipv6;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ipv6;
    using CameraCompanion.SecurityMode;

    [SingleInstance]
    internal class NvrIpv6Service : INvrIpv6Service
    {
        /// <summary>
        /// The loop in WaitForNvrIpv6AddressAsync checks with a post-decrement, so 6 retries mean 7
        /// polls. Each poll gets the 2 s call timeout below and is followed by the 2 s RetryDelay.
        /// </summary>
        private const int MaxRetryAttempts = 6;
        private static readonly TimeSpan GetIpv6CallTimeout = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(2);

        private readonly INvrIpv6Client nvrIpv6Client;
        private readonly INvrIpv4AddressCache nvrIpv4AddressCache;
        private readonly INvrIpv6AddressCache nvrIpv6AddressCache;
        private readonly INvrDiscoveryService nvrDiscoveryService;
        /// <summary>
        /// Task cache keyed by device; PrepareNvrForIpv6StorageAsync runs its requests through it.
        /// </summary>
        private readonly ITaskCache<Device, bool> prepareNvrCache;
        private readonly IConnectionInfoCache connectionInfoCache;
        private readonly IRediscoveryService rediscoveryService;
        private readonly ISecurityModeService securityModeService;

        public NvrIpv6Service(
            INvrIpv6Client nvrIpv6Client,
            INvrIpv4AddressCache nvrIpv4AddressCache,
            INvrIpv6AddressCache nvrIpv6AddressCache,
            INvrDiscoveryService nvrDiscoveryService,
            IDiscoveryMediator discoveryMediator,
            ITaskCache<Device, bool> prepareNvrCache,
            IConnectionInfoCache connectionInfoCache,
            IRediscoveryService rediscoveryService,
            ISecurityModeService securityModeService)
        {
            this.nvrIpv6Client = nvrIpv6Client;
            this.nvrIpv4AddressCache = nvrIpv4AddressCache;
            this.nvrIpv6AddressCache = nvrIpv6AddressCache;
            this.nvrDiscoveryService = nvrDiscoveryService;
            this.prepareNvrCache = prepareNvrCache;
            this.connectionInfoCache = connectionInfoCache;
            this.rediscoveryService = rediscoveryService;
            this.securityModeService = securityModeService;

            // Subscribes for the service's whole lifetime, so every Bonjour discovery event
            // reaches the discovery overload of UpdateAddressCaches. The mediator itself is not
            // kept.
            discoveryMediator.BonjourDeviceDiscovered.Subscribe(this.UpdateAddressCaches);
        }

        /// <summary>
        /// On a cache miss this runs a full Bonjour discovery pass and then reads the cache once
        /// more. The value returned can still be null or empty.
        /// </summary>
        public async Task<string> TryGetIpv4AddressAsync(string ipv6Address)
        {
            Parameter.RequiresNotNull(ipv6Address);

            string ipv4Address = await this.nvrIpv4AddressCache.GetIpv4AddressAsync(ipv6Address);
            if (!string.IsNullOrEmpty(ipv4Address))
            {
                return ipv4Address;
            }

            await this.UpdateCachesWithBonjourDiscoveryAsync();

            ipv4Address = await this.nvrIpv4AddressCache.GetIpv4AddressAsync(ipv6Address);
            return ipv4Address;
        }

        /// <summary>
        /// Mirror of TryGetIpv4AddressAsync: a cache lookup, then one discovery pass on a miss,
        /// then a second lookup.
        /// </summary>
        public async Task<string> TryGetIpv6AddressAsync(string ipv4Address)
        {
            Parameter.RequiresNotNull(ipv4Address);

            string ipv6Address = await this.nvrIpv6AddressCache.GetIpv6AddressAsync(ipv4Address);
            if (!string.IsNullOrEmpty(ipv6Address))
            {
                return ipv6Address;
            }

            await this.UpdateCachesWithBonjourDiscoveryAsync();

            ipv6Address = await this.nvrIpv6AddressCache.GetIpv6AddressAsync(ipv4Address);
            return ipv6Address;
        }

        public Task<Ipv6Status> GetNvrIpv6StatusAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            return this.nvrIpv6Client.GetIpv6StatusAsync(device, ct);
        }

        /// <summary>
        /// Only SupportedAndEnabled counts as enabled. The status query runs without cancellation.
        /// </summary>
        public async Task<bool> IsIpv6EnabledAsync(Device device)
        {
            Ipv6Status ipv6Status = await this.GetNvrIpv6StatusAsync(device, CancellationToken.None);
            return ipv6Status == Ipv6Status.SupportedAndEnabled;
        }

        /// <summary>
        /// A new request delegate is built on every call and handed to the task cache, keyed by
        /// device.
        /// </summary>
        public Task<bool> PrepareNvrForIpv6StorageAsync(Device device)
        {
            return this.prepareNvrCache.RunRequestAsync(device, this.CreatePrepareNvrForIpv6StorageRequest(device));
        }

        private Func<Task<bool>> CreatePrepareNvrForIpv6StorageRequest(Device device)
        {
            // There are three outcomes. If IPv6 is already enabled, the current address is cached
            // and the result is true; UpdateAddressCacheAsync throws NvrException if no address
            // comes back. If IPv6 is supported but disabled, the result depends on the enable
            // attempt. Any other status gives false.
            return async () =>
                {
                    Parameter.RequiresNotNull(device);

                    Ipv6Status ipv6Status = await this.nvrIpv6Client.GetIpv6StatusAsync(device, CancellationToken.None);
                    Log.Debug($"NvrIPv6 status: {ipv6Status}, on: {device}");

                    if (ipv6Status == Ipv6Status.SupportedAndEnabled)
                    {
                        await this.UpdateAddressCacheAsync(device);
                        return true;
                    }

                    // Short-circuit evaluation means an enable attempt is made only when the
                    // status is SupportedAndDisabled.
                    return ipv6Status == Ipv6Status.SupportedAndDisabled
                           && await this.TryEnableIpv6AndUpdateAddressCacheAsync(device);
                };
        }

        /// <summary>
        /// Pairs a freshly read IPv6 address with the device's stored connection address. The
        /// caches are written only when that address parses as IPv4 (InterNetwork); a host name or
        /// IPv6 connection address leaves them unchanged. Both directions are written so either
        /// lookup succeeds.
        /// </summary>
        private void UpdateAddressCaches(string ipv6Address, Device device)
        {
            ConnectionInfo deviceConnectionInfo = this.connectionInfoCache.GetConnectionInfo(device);
            if (IPAddress.TryParse(deviceConnectionInfo.Address, out IPAddress ipAddress)
                && ipAddress.AddressFamily == AddressFamily.InterNetwork)
            {
                this.nvrIpv4AddressCache.UpdateCache(ipv6Address, deviceConnectionInfo.Address);
                this.nvrIpv6AddressCache.UpdateCache(deviceConnectionInfo.Address, ipv6Address);
            }
        }

        /// <summary>
        /// Handles discovery events. Devices that are not of type PritaRo, and events without an
        /// IPv6 address, are ignored. The connection info is updated with the IPv4 address and the
        /// NVR security mode before the two address caches are written.
        /// </summary>
        private void UpdateAddressCaches(DiscoveredDevice discoveredDevice)
        {
            if (discoveredDevice.DeviceType != DeviceType.PritaRo || string.IsNullOrEmpty(discoveredDevice.Ipv6Address))
            {
                return;
            }

            SecurityModeInfo securityModeInfo = this.securityModeService.GetNvrSecurityModeInfo();
            this.connectionInfoCache.Update(
                discoveredDevice.Identifier,
                discoveredDevice.Ipv4Address,
                securityModeInfo);

            this.nvrIpv4AddressCache.UpdateCache(discoveredDevice.Ipv6Address, discoveredDevice.Ipv4Address);
            this.nvrIpv6AddressCache.UpdateCache(discoveredDevice.Ipv4Address, discoveredDevice.Ipv6Address);
        }

        private async Task UpdateCachesWithBonjourDiscoveryAsync()
        {
            Log.Info("Starting bonjour discovery for finding NVR addresses");
            await this.nvrDiscoveryService.UpdateCachesWithBonjourDiscoveryAsync(CancellationToken.None);
        }

        /// <summary>
        /// A missing address throws NvrException instead of returning. The exception propagates out
        /// of the prepare request.
        /// </summary>
        private async Task UpdateAddressCacheAsync(Device device)
        {
            Parameter.RequiresNotNull(device);

            NvrGetIpv6AddressResponse response =
                await this.nvrIpv6Client.TryGetIpv6AddressAsync(device, CancellationToken.None);

            if (!string.IsNullOrEmpty(response.Ipv6Address))
            {
                this.UpdateAddressCaches(response.Ipv6Address, device);
            }
            else
            {
                throw new NvrException($"Failed to retrieve IPv6 address from: {device}");
            }
        }

        /// <summary>
        /// Returns true only when enabling succeeds and an address is then found. Both failure
        /// paths log a warning and return false.
        /// </summary>
        private async Task<bool> TryEnableIpv6AndUpdateAddressCacheAsync(Device device)
        {
            if (await this.EnableIPv6OnNvrAsync(device))
            {
                Log.Info($"Successfully enabled IPv6 on NVR {device}.");

                string newIpv6Address = await this.WaitForNvrIpv6AddressAsync(device);
                if (!string.IsNullOrEmpty(newIpv6Address))
                {
                    this.UpdateAddressCaches(newIpv6Address, device);
                    return true;
                }

                Log.Warn($"Failed to retrieve IPv6 address of NVR {device}.");
            }
            else
            {
                Log.Warn($"Failed to enable IPv6 on NVR {device}.");
            }

            return false;
        }

        /// <summary>
        /// Polls until a response reports SupportedAndEnabled together with an address. If the NVR
        /// never answers with one, it tries to rediscover the device and makes one last query with
        /// the updated connection info. The empty string on failure is caught by the IsNullOrEmpty
        /// check in the caller.
        /// </summary>
        private async Task<string> WaitForNvrIpv6AddressAsync(Device device)
        {
            int retryAttemptsLeft = MaxRetryAttempts;

            do
            {
                NvrGetIpv6AddressResponse response =
                    await this.nvrIpv6Client.TryGetIpv6AddressAsync(device, CancellationToken.None, GetIpv6CallTimeout);
                if (TryGetIpv6Address(device, response, out string newIpv6Address))
                {
                    return newIpv6Address;
                }

                // This delay also runs after the final failed poll, before the loop exits.
                await Task.Delay(RetryDelay);
            }
            while (retryAttemptsLeft-- > 0);

            // We didn't get a response from the device, it may be busy - check if the ip address is changed. 
            Log.Warn($"Wait for {device} IPv6 address timed out, checking if IP address changed.");

            if (await this.rediscoveryService.TryRediscoverDeviceAsync(device, CancellationToken.None))
            {
                Log.Info($"NVR {device} found. Checking IPv6 address with updated connection info.");

                NvrGetIpv6AddressResponse response =
                    await this.nvrIpv6Client.TryGetIpv6AddressAsync(
                        device,
                        CancellationToken.None,
                        GetIpv6CallTimeout);

                if (TryGetIpv6Address(device, response, out string newIpv6Address))
                {
                    return newIpv6Address;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Both conditions must hold. An address that comes with any other status is rejected, and
        /// the out value stays null.
        /// </summary>
        private static bool TryGetIpv6Address(Device device, NvrGetIpv6AddressResponse response, out string ipv6Address)
        {
            ipv6Address = null;
            if (response.Ipv6Status == Ipv6Status.SupportedAndEnabled
                && !string.IsNullOrEmpty(response.Ipv6Address))
            {
                ipv6Address = response.Ipv6Address;
                Log.Info($"Successfully retrieved NVR IPv6 address for {device}, found: {ipv6Address}.");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Enabling IPv6 runs without cancellation; its bool result decides which branch
        /// TryEnableIpv6AndUpdateAddressCacheAsync takes.
        /// </summary>
        private Task<bool> EnableIPv6OnNvrAsync(Device device)
        {
            return this.nvrIpv6Client.EnableIPv6AddressAsync(device, CancellationToken.None);
        }
    }
}
