/*
 * Decides whether a camera should reach an NVR share over IPv6 and, if so, makes sure the camera
 * has IPv6 running. PrepareDeviceAndCreateIpv6NetworkShareInfoAsync first requires a companion
 * recorder share in the camera's IPv4 subnet and camera support for IPv6 storage. It then asks for
 * the NVR's IPv6 address and enables IPv6 on the camera if the camera has no IPv6 address.
 * Enabling is followed by WaitForDeviceAsync, which polls for both link-local addresses, verifies
 * the device and falls back to rediscovery. Once an address is found, it is recorded in the shared
 * connection-info cache. A null result tells the caller to stay on IPv4.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Common.Net;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Private
{
    /// <summary>
    /// Enables IPv6 on the given device and retrieves its storage address.
    /// </summary>
    internal class Ipv6DeviceStorageService : IIpv6DeviceStorageService
    {
        private readonly INvrIpv6InstallationService nvrIpv6InstallationService;
        private readonly IIpAddressDeviceClient ipAddressDeviceClient;
        private readonly INvrIdentifier nvrIdentifier;
        private readonly IToVapixDeviceConverter converter;
        private readonly IRediscoveryService rediscoveryService;
        private readonly IDeviceVerifier deviceVerifier;
        private readonly IDelayService delayService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        /// <summary>
        /// The loop condition in WaitForDeviceAsync tests retryAttempt before incrementing it, so
        /// the body runs with retryAttempt 1 through 6. That gives six attempts, each failed one
        /// followed by a 5 second RetryDelay, or about 30 seconds of waiting before rediscovery.
        /// </summary>
        private const int MaxRetryAttempts = 5;
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(5);

        public Ipv6DeviceStorageService(INvrIpv6InstallationService nvrIpv6InstallationService,
                                        IIpAddressDeviceClient ipAddressDeviceClient,
                                        INvrIdentifier nvrIdentifier,
                                        IToVapixDeviceConverter converter,
                                        IRediscoveryService rediscoveryService,
                                        IDeviceVerifier deviceVerifier,
                                        IDelayService delayService,
                                        IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.nvrIpv6InstallationService = nvrIpv6InstallationService;
            this.ipAddressDeviceClient = ipAddressDeviceClient;
            this.nvrIdentifier = nvrIdentifier;
            this.converter = converter;
            this.rediscoveryService = rediscoveryService;
            this.deviceVerifier = deviceVerifier;
            this.delayService = delayService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        public async Task<NetworkShareInfo> PrepareDeviceAndCreateIpv6NetworkShareInfoAsync(Device cameraDevice, NetworkShareInfo networkShareInfo, CancellationToken ct)
        {
            // Make sure IPv6 is enabled on the camera device if IPv6 is supported and enabled.
            // Handoff the correct IPv6 address to the NVR.
            Parameter.RequiresNotNull(cameraDevice, nameof(cameraDevice));
            Parameter.RequiresNotNull(networkShareInfo, nameof(networkShareInfo));

            // Built once because each of the three fallback paths below logs the same IPv4 message
            // before returning null.
            var usingIpv4LogMessage = $"Connecting camera {cameraDevice}, to NVR using IPv4 address: {networkShareInfo.Address}";
            var basicRequirementsForIpv6Met = await AreBasicRequirementsForIpv6MetAsync(cameraDevice, networkShareInfo, ct);
            if (!basicRequirementsForIpv6Met)
            {
                Log.Info("Basic requirements for using IPv6 address for storage are not met for " +
                         $"device {cameraDevice} and NVR with address {networkShareInfo.Address}.");
                Log.Debug(usingIpv4LogMessage);
                return null;
            }

            // Get the IPv6 address of the NVR to use for share setup.
            var nvrIpv6Address = await nvrIpv6InstallationService.TryGetIpv6AddressAsync(networkShareInfo.Address, ct);
            // The NVR address is checked before anything on the camera is changed, so a missing
            // NVR IPv6 address (null or empty) leaves the camera untouched.
            if (string.IsNullOrEmpty(nvrIpv6Address))
            {
                Log.Debug(usingIpv4LogMessage);
                return null;
            }

            // Ensure camera device has IPv6 enabled.
            var ipv6Address = await ipAddressDeviceClient.GetIpv6AddressAsync(cameraDevice, ct);
            // If the camera already reports an IPv6 address, enabling is skipped. Otherwise
            // EnableIpv6AndWaitForDeviceAsync both enables IPv6 and waits for the device to come
            // back.
            var ipv6IsEnabled = !string.IsNullOrEmpty(ipv6Address);
            if (!ipv6IsEnabled)
            {
                ipv6IsEnabled = await EnableIpv6AndWaitForDeviceAsync(cameraDevice, ct);
            }

            if (!ipv6IsEnabled)
            {
                Log.Debug(usingIpv4LogMessage);
                return null;
            }

            Log.Info($"Connecting device: {cameraDevice}, to NVR using IPv6 address: {nvrIpv6Address}");
            // Only the address is replaced, by the NVR's IPv6 address. The nice name, share name,
            // user name and password are carried over from the input share.
            return new NetworkShareInfo(
                networkShareInfo.NiceName,
                nvrIpv6Address,
                networkShareInfo.ShareName,
                networkShareInfo.UserName,
                networkShareInfo.Password);
        }

        /// <summary>
        /// Returns true when the device already has a cached IPv6 address, or when IPv6 is or
        /// becomes enabled and WaitForDeviceAsync then finds both link-local addresses.
        /// </summary>
        public Task<bool> EnableIpv6AndWaitForDeviceAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            return Log.Context(async () =>
            {
                // Check if IPv6 address is already retrieved. If so, nothing more is needed.
                var connectionInfo = await deviceConnectionInfoCache.GetAsync(device);
                // A cached IPv6 address is only written once WaitForDeviceAsync succeeds, so its
                // presence means a previous wait already succeeded.
                if (!string.IsNullOrEmpty(connectionInfo.Ipv6Address))
                {
                    Log.Info($"Ipv6 address already available for {device}.");
                    return true;
                }

                // Ensure IPv6 is enabled on the given device.
                var deviceIpv6IsEnabled = await ipAddressDeviceClient.GetIpv6StatusAsync(device, ct);
                if (deviceIpv6IsEnabled == Ipv6Status.SupportedAndEnabled)
                {
                    Log.Info($"IPv6 is already enabled on {device}.");
                    return await WaitForDeviceAsync(device, ct);
                }

                Log.Info($"Enabling IPv6 on {device}.");
                // Every status other than SupportedAndEnabled takes this enable path. Because of
                // &&, a false result from EnableIpv6StorageAsync returns false without waiting for
                // the device.
                return await ipAddressDeviceClient.EnableIpv6StorageAsync(device, ct) &&
                       await WaitForDeviceAsync(device, ct);
            });
        }

        [SuppressMessage("Style", "VSTHRD200:Use \"Async\" suffix for async methods", Justification = "False positive from ReSharper.")]
        private async Task<bool> AreBasicRequirementsForIpv6MetAsync(Device device, NetworkShareInfo networkShareInfo, CancellationToken ct)
        {
            // Ensure device and NVR are in the same IPv4 subnet.
            var reachabilityCheckRequired = nvrIdentifier.IsCompanionRecorderShare(networkShareInfo);
            // For a share that is not a companion recorder share the flag stays false, and the &&
            // below returns false without asking the camera about IPv6 storage support.
            if (reachabilityCheckRequired)
            {
                var vapixDevice = await converter.ToVapixDeviceAsync(device);
                var deviceAddress = vapixDevice.Address;
                var networkStorageNvrAddress = networkShareInfo.Address;
                var subnetMask = await ipAddressDeviceClient.GetSubnetMaskForIpAddressAsync(device, ct);
                reachabilityCheckRequired = NetworkUtilities.IsIpv4AddressesInSameSubnet(deviceAddress, networkStorageNvrAddress, subnetMask);
            }

            // Ensure camera supports IPv6 storage.
            return reachabilityCheckRequired &&
                   await ipAddressDeviceClient.IsIpv6StorageSupportedAsync(device, ct);
        }

        /// <summary>
        /// The device counts as ready only when both the IPv4 and the IPv6 address parse; one of
        /// them alone is not enough.
        /// </summary>
        private async Task<bool> WaitForDeviceAsync(Device device, CancellationToken ct)
        {
            var retryAttempt = 1;
            do
            {
                // Try and get LLv4 and LLv6 address.
                try
                {
                    var llv4 = await TryGetIpv4LinkLocalAsync(device, ct);
                    var llv6 = await TryGetIpv6LinkLocalAsync(device, ct);
                    if (llv4 != null && llv6 != null)
                    {
                        Log.Info($"Found LLv4 and LLv6 on {device} retries {retryAttempt}/{MaxRetryAttempts}.");
                        Log.Info($"Verifying correct address in use by serial number for {device}.");
                        var deviceIsCorrect = await deviceVerifier.VerifyCachedAddressAsync(device);
                        // If the cached address no longer belongs to this device, the loop is left
                        // at once, skipping the remaining attempts and the delay, and rediscovery
                        // is tried.
                        if (!deviceIsCorrect)
                        {
                            Log.Warn($"{device}. IP address switched to another device after enabling IPv6.");
                            break; // Do Rediscovery.
                        }

                        // Caching here is what lets a later EnableIpv6AndWaitForDeviceAsync call
                        // return early.
                        await CacheIpv6AddressAsync(device, llv6);
                        return true;
                    }
                }
                catch (Axis.Vapix.VapixException)
                {
                }

                // Reached after a VapixException, which the catch above swallows, or when either
                // address is still missing. Exceptions of any other type propagate out of the
                // method.
                await delayService.WaitAsync(RetryDelay);
            }
            while (retryAttempt++ <= MaxRetryAttempts);

            Log.Warn($"Wait for LLv4 and LLv6 address timed out for {device}. Trying rediscovery.");
            // After rediscovery both addresses get one more check. Unlike the loop, there is no
            // identity verification and no retry here.
            var rediscoveryWasSuccessful = await rediscoveryService.TryRediscoverDeviceAsync(device, ct);
            if (rediscoveryWasSuccessful)
            {
                var llv4 = await TryGetIpv4LinkLocalAsync(device, ct);
                var llv6 = await TryGetIpv6LinkLocalAsync(device, ct);
                if (llv4 != null && llv6 != null)
                {
                    Log.Info($"Found LLv4 and LLv6 on {device} after rediscovery.");
                    await CacheIpv6AddressAsync(device, llv6);
                    return true;
                }
            }

            Log.Warn($"IPv6 Discovery timeout for {device}. No IPv6 could be found.");
            return false;
        }

        [SuppressMessage("Style", "VSTHRD200:Use \"Async\" suffix for async methods", Justification = "False positive.")]
        private async Task<IPAddress> TryGetIpv4LinkLocalAsync(Device device, CancellationToken ct)
        {
            var llv4 = await ipAddressDeviceClient.GetIpv4LinkLocalAddressAsync(device, ct);
            Log.Debug($"LLv4 address for {device}: {llv4}.");
            // A null, empty or malformed string from the client gives null, which
            // WaitForDeviceAsync treats as not yet available.
            return IPAddress.TryParse(llv4, out var llv4Address) ? llv4Address : null;
        }

        [SuppressMessage("Style", "VSTHRD200:Use \"Async\" suffix for async methods", Justification = "False positive.")]
        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Device connection information is updated.")]
        private async Task<IPAddress> TryGetIpv6LinkLocalAsync(Device device, CancellationToken ct)
        {
            // The same client call that PrepareDeviceAndCreateIpv6NetworkShareInfoAsync uses for
            // the camera's IPv6 address; the value is kept only if it parses as an IP address.
            var ipv6LinkLocal = await ipAddressDeviceClient.GetIpv6AddressAsync(device, ct);
            Log.Debug($"LLv6 address for {device}: {ipv6LinkLocal}");
            if (!IPAddress.TryParse(ipv6LinkLocal, out var address))
            {
                return null;
            }

            return address;
        }

        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Device connection information is updated.")]
        private async Task CacheIpv6AddressAsync(Device device, IPAddress address)
        {
            var connectionInfo = await deviceConnectionInfoCache.GetAsync(device);
            // The stored value is the text form of the parsed address, which
            // EnableIpv6AndWaitForDeviceAsync later tests with IsNullOrEmpty.
            var updateConnectionInfo = connectionInfo.With(ipv6Address: address.ToString());
            deviceConnectionInfoCache.AddOrUpdate(updateConnectionInfo);
        }
    }
}
