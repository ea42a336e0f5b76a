/*
 * Keeps an NVR reachable over IPv6 for network storage, and keeps two lookup caches that pair its
 * IPv4 and IPv6 addresses. Address lookups read the cache first and, on a miss, run a Bonjour
 * discovery and read again. Bonjour results published by the discovery mediator also feed both
 * caches through the subscription made in the constructor. Preparing an NVR first checks its
 * connection info, then asks the NVR for its IPv6 status. If IPv6 is supported but off, it enables
 * it and polls until an address appears, falling back to rediscovery. Each address found is
 * written to both caches and to the device's connection info.
 */
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.NetworkSettings;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    [SingleInstance]
    internal class NvrIpv6InstallationService : INvrIpv6InstallationService
    {
        /// <summary>
        /// Used by the post-decrement check in the polling loop, so the NVR is queried
        /// MaxRetryAttempts + 1 times (6) before rediscovery is tried.
        /// </summary>
        private const int MaxRetryAttempts = 5;

        /// <summary>
        /// Applied after every poll, including the last, so six polls mean about 30 seconds of
        /// waiting before rediscovery.
        /// </summary>
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(5);

        private readonly INvrNetworkSettingsService nvrNetworkSettingsService;

        private readonly INvrIpv4AddressCache nvrIpv4AddressCache;

        private readonly INvrIpv6AddressCache nvrIpv6AddressCache;

        private readonly INvrDiscoveryService nvrDiscoveryService;

        /// <summary>
        /// Keyed by device; PrepareNvrForIpv6StorageAsync runs its prepare work for an NVR through
        /// RunAsync on this cache.
        /// </summary>
        private readonly ITaskCache<Device, bool> prepareNvrCache;

        private readonly IRediscoveryService rediscoveryService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        public NvrIpv6InstallationService(INvrNetworkSettingsService nvrNetworkSettingsService,
            INvrIpv4AddressCache nvrIpv4AddressCache, INvrIpv6AddressCache nvrIpv6AddressCache, INvrDiscoveryService nvrDiscoveryService,
            IDiscoveryMediator discoveryMediator, ITaskCache<Device, bool> prepareNvrCache,
            IRediscoveryService rediscoveryService, IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.nvrNetworkSettingsService = nvrNetworkSettingsService;

            this.nvrIpv4AddressCache = nvrIpv4AddressCache;
            this.nvrIpv6AddressCache = nvrIpv6AddressCache;

            this.nvrDiscoveryService = nvrDiscoveryService;
            this.prepareNvrCache = prepareNvrCache;
            this.rediscoveryService = rediscoveryService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;

            // Every Bonjour discovery result passes through UpdateAddressCaches for the lifetime
            // of this object, so the caches can fill without any lookup asking for it.
            discoveryMediator.BonjourDeviceDiscovered.Subscribe(UpdateAddressCaches);
        }

        public async Task<string> TryGetIpv4AddressAsync(string ipv6Address, CancellationToken ct)
        {
            Parameter.RequiresNotNull(ipv6Address, nameof(ipv6Address));

            string ipv4Address = await nvrIpv4AddressCache.GetIpv4AddressAsync(ipv6Address);
            if (!string.IsNullOrEmpty(ipv4Address))
            {
                return ipv4Address;
            }

            // On a miss, discovery is run and the cache read again; the second read is returned
            // unchecked, so it can still be null or empty.
            await UpdateCachesWithBonjourDiscoveryAsync(ct);

            return await nvrIpv4AddressCache.GetIpv4AddressAsync(ipv6Address);
        }

        public async Task<string> TryGetIpv6AddressAsync(string ipv4Address, CancellationToken ct)
        {
            Parameter.RequiresNotNull(ipv4Address, nameof(ipv4Address));

            string ipv6Address = await nvrIpv6AddressCache.GetIpv6AddressAsync(ipv4Address);

            if (!string.IsNullOrEmpty(ipv6Address))
            {
                return ipv6Address;
            }

            // Same miss handling as TryGetIpv4AddressAsync, with the IPv4 address as the key.
            await UpdateCachesWithBonjourDiscoveryAsync(ct);

            return await nvrIpv6AddressCache.GetIpv6AddressAsync(ipv4Address);
        }

        public async Task<bool> PrepareNvrForIpv6StorageAsync(Device device, CancellationToken ct)
        {
            DeviceConnectionInfo deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(device);

            string ipv6Address = deviceConnectionInfo.Ipv6Address;
            // A known IPv6 address in the connection info skips every NVR call and the task cache.
            if (!string.IsNullOrEmpty(ipv6Address))
            {
                Log.Info($"Ipv6 address already available for {device}.");
                return true;
            }

            // The work is passed as a delegate, so the task cache decides when it runs. Exceptions
            // it does not catch, such as the NvrException from UpdateAddressCacheAsync, reach this
            // caller.
            return await prepareNvrCache.RunAsync(device, CreatePrepareNvrForIpv6StorageRequest(device, ct), false);
        }

        private Func<Task<bool>> CreatePrepareNvrForIpv6StorageRequest(Device device, CancellationToken ct)
        {
            return async () =>
            {
                Parameter.RequiresNotNull(device, nameof(device));

                // Failures of the two exception types caught in TryGetIpv6InfoAsync come back as
                // Ipv6Info.Unknown instead of throwing.
                Ipv6Status nvrIpv6Status = (await TryGetIpv6InfoAsync(device, ct)).Ipv6Status;
                Log.Debug($"NvrIPv6 status: {nvrIpv6Status}, on: {device}");

                if (nvrIpv6Status == Ipv6Status.SupportedAndEnabled)
                {
                    await UpdateAddressCacheAsync(device);
                    return true;
                }
                else if (nvrIpv6Status == Ipv6Status.SupportedAndDisabled)
                {
                    return await TryEnableIpv6AndUpdateAddressCacheAsync(device, ct);
                }

                // Any status other than the two above gives false, without touching the NVR
                // settings or the caches.
                return false;
            };
        }

        private async Task UpdateCachesWithBonjourDiscoveryAsync(CancellationToken ct)
        {
            Log.Info("Starting bonjour discovery for finding NVR addresses");

            await nvrDiscoveryService.UpdateCachesWithBonjourDiscoveryAsync(ct);
        }

        private async Task UpdateAddressCacheAsync(Device device)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            // This read uses CancellationToken.None, so it ignores the caller's token. Unlike
            // TryGetIpv6InfoAsync, it lets query exceptions through.
            Ipv6Info ipv6Info = await nvrNetworkSettingsService.GetIpv6InfoAsync(device, CancellationToken.None);
            string ipv6Address = ipv6Info.Ipv6Address;

            if (!string.IsNullOrEmpty(ipv6Address))
            {
                await UpdateAddressCachesAsync(ipv6Address, device);
                return;
            }

            // An NVR that reports IPv6 as enabled but has no address is reported by throwing, not
            // by returning false.
            throw new NvrException($"Failed to retrieve IPv6 address from: {device}");
        }

        private async Task<bool> TryEnableIpv6AndUpdateAddressCacheAsync(Device device, CancellationToken ct)
        {
            bool success;

            // Only the two exception types below turn into false; any other exception propagates.
            try
            {
                success = await nvrNetworkSettingsService.EnableIpv6Async(device, ct);
            }
            catch (VapixException vapixException)
            {
                Log.Warn($"Error trying to enable IPv6 on NVR {device} | Error: {vapixException.Message}");
                return false;
            }
            catch (NvrException nvrException)
            {
                Log.Warn($"Error trying to enable IPv6 on NVR {device} | Error: {nvrException.Message}");
                return false;
            }

            if (success)
            {
                Log.Info($"Successfully enabled IPv6 on NVR {device}.");

                // Polls the NVR; an empty result means neither polling nor rediscovery found an
                // address.
                string ipv6Address = await WaitForNvrIpv6AddressAsync(device, ct);
                if (!string.IsNullOrEmpty(ipv6Address))
                {
                    await UpdateAddressCachesAsync(ipv6Address, device);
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

        private async Task UpdateAddressCachesAsync(string ipv6Address, Device device)
        {
            DeviceConnectionInfo connectionInfo = await deviceConnectionInfoCache.GetAsync(device);
            if (IPAddress.TryParse(connectionInfo.Address, out IPAddress ipAddress) && ipAddress.AddressFamily == AddressFamily.InterNetwork)
            {
                nvrIpv4AddressCache.UpdateCache(ipv6Address, connectionInfo.Address);
                nvrIpv6AddressCache.UpdateCache(connectionInfo.Address, ipv6Address);
            }

            // The fetched info, with its IPv6 address set, is stored back, which lets the next
            // PrepareNvrForIpv6StorageAsync return early.
            DeviceConnectionInfo updatedConnectionInfo = connectionInfo.With(ipv6Address: ipv6Address);
            deviceConnectionInfoCache.AddOrUpdate(updatedConnectionInfo);
        }

        private void UpdateAddressCaches(DiscoveredDevice discoveredDevice)
        {
            // Only PritaRo devices that report an IPv6 address are cached; their IPv4 address is
            // stored as given, even if it is empty.
            if (discoveredDevice.DeviceType == DeviceType.PritaRo && !string.IsNullOrEmpty(discoveredDevice.Ipv6Address))
            {
                string ipv6Address = discoveredDevice.Ipv6Address;
                string ipv4Address = discoveredDevice.Ipv4Address;

                // Both directions are written so that either address can be looked up from the
                // other.
                nvrIpv4AddressCache.UpdateCache(ipv6Address, ipv4Address);
                nvrIpv6AddressCache.UpdateCache(ipv4Address, ipv6Address);
            }
        }

        private async Task<string> WaitForNvrIpv6AddressAsync(Device device, CancellationToken ct)
        {
            // Starting at 5, the loop runs six times: the check compares the old value, so 5, 4,
            // 3, 2 and 1 pass and 0 ends the loop.
            int retryAttemptsLeft = MaxRetryAttempts;

            // Wait for the NVR address
            do
            {
                Ipv6Info ipv6Info = await TryGetIpv6InfoAsync(device, ct);
                if (!string.IsNullOrEmpty(ipv6Info.Ipv6Address))
                {
                    return ipv6Info.Ipv6Address;
                }

                // Cancelling ct ends the wait by throwing from Task.Delay rather than by returning
                // an empty string.
                await Task.Delay(RetryDelay, ct);
            } while (retryAttemptsLeft-- > 0);

            Log.Warn($"Wait for {device} IPv6 address timed out, checking if IP address changed.");

            // After a successful rediscovery the NVR is queried once more, in case its connection
            // details were refreshed.
            if (await rediscoveryService.TryRediscoverDeviceAsync(device, ct))
            {
                Log.Info($"NVR {device} found. Checking IPv6 address with updated connection info.");
                Ipv6Info ipv6Info = await TryGetIpv6InfoAsync(device, ct);
                if (!string.IsNullOrEmpty(ipv6Info.Ipv6Address))
                {
                    return ipv6Info.Ipv6Address;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Logs the two expected failure types and turns them into Ipv6Info.Unknown; any other
        /// exception propagates.
        /// </summary>
        private async Task<Ipv6Info> TryGetIpv6InfoAsync(Device device, CancellationToken ct)
        {
            try
            {
                return await nvrNetworkSettingsService.GetIpv6InfoAsync(device, ct);
            }
            catch (VapixException vapixException)
            {
                Log.Warn($"Retrieving IPv6 info from NVR failed for device: {device} | Error: {vapixException.Message}");
            }
            catch (NvrException nvrException)
            {
                Log.Warn($"Retrieving IPv6 info from NVR failed for device: {device} | Error: {nvrException.Message}");
            }

            return Ipv6Info.Unknown;
        }
    }
}
