/*
 * Moves a device's network share from an IPv4 NVR address to an IPv6 one. One public overload
 * looks up the device's share and NVR in the NVR info cache. The other takes them from the caller.
 * Both build a ConvertShareModel and pass it to a private path that starts NVR IPv6 preparation
 * and checks device support and subnet. When the checks pass, it swaps the share. The swap pauses
 * recording, removes the old share, gets new credentials from the NVR, enables IPv6 on the device,
 * and mounts the replacement share. Storage-preparation and NVR failures are raised as
 * PostFirmwareOperationException.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    using CameraCompanion.Cameras;
    using CameraCompanion.Configuration.ConfigurationTasks;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.Firmware.PostOperations;
    using CameraCompanion.Devices.Ipv6;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
    using CameraCompanion.Devices.Storage.NetworkStorage.Private;

    using global::Common.Net;

    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.Shares;

    [SingleInstance]
    internal class ConvertShareService : IConvertShareService
    {
        /// <summary>
        /// All fields are collaborators assigned once in the constructor, so the class itself keeps
        /// no state between conversions.
        /// </summary>
        private readonly ICameraService cameraService;
        private readonly IIpAddressDeviceClient ipAddressDeviceClient;
        private readonly INvrIpv6Service nvrIpv6Service;
        private readonly ICameraConverter cameraConverter;
        private readonly IPrepareStorageService prepareStorageService;
        private readonly INvrInfoCache nvrInfoCache;
        private readonly INvrNetworkShareClient nvrNetworkShareClient;
        private readonly IIpv6DeviceStorageService ipv6DeviceStorageService;
        private readonly IRecordingController recordingController;
        private readonly IConnectionInfoCache connectionInfoCache;
        private readonly IConnectionStatusService connectionStatusService;

        public ConvertShareService(ICameraService cameraService, IIpAddressDeviceClient ipAddressDeviceClient, INvrIpv6Service nvrIpv6Service, ICameraConverter cameraConverter, IPrepareStorageService prepareStorageService, INvrInfoCache nvrInfoCache, IConnectionStatusService connectionStatusService, INvrNetworkShareClient nvrNetworkShareClient, IIpv6DeviceStorageService ipv6DeviceStorageService, IRecordingController recordingController, IConnectionInfoCache connectionInfoCache)
        {
            this.cameraService = cameraService;
            this.ipAddressDeviceClient = ipAddressDeviceClient;
            this.nvrIpv6Service = nvrIpv6Service;
            this.cameraConverter = cameraConverter;
            this.prepareStorageService = prepareStorageService;
            this.nvrInfoCache = nvrInfoCache;
            this.connectionStatusService = connectionStatusService;
            this.nvrNetworkShareClient = nvrNetworkShareClient;
            this.ipv6DeviceStorageService = ipv6DeviceStorageService;
            this.recordingController = recordingController;
            this.connectionInfoCache = connectionInfoCache;
        }

        /// <summary>
        /// Tries to convert an IPv4 netshare to an IPv6 netshare.
        /// </summary>
        /// <param name="device"> The device.</param>
        /// <returns> A value indicating whether the share was successfully converted.</returns>
        public async Task<bool> ConvertToIpv6ShareAsync(Device device)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            // Null here means the device has no share on an accessible NVR, has a bad connection
            // status, or already has an IPv6 share.
            var deviceAndNvrIpv4NetworkShare = await this.TryGetDeviceAndNvrIpv4NetworkShareAsync(device);
            if (deviceAndNvrIpv4NetworkShare == null)
            {
                return false;
            }

            // Caches are refreshed only after a successful conversion so the cached NVR info shows
            // the new share. PostFirmwareOperationException is not caught in this overload and
            // reaches the caller.
            if (await this.ConvertToIpv6ShareAsync(deviceAndNvrIpv4NetworkShare))
            {
                Log.Info($"Refreshing caches for cameras on device {device}.");
                await this.RefreshNvrInfoCachesAsync(device);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tries to convert an IPv4 netshare to an IPv6 netshare.
        /// </summary>
        /// <param name="device"> The device.</param>
        /// <param name="networkShare"> The network share.</param>
        /// <param name="nvrDevice"> The nvr.</param>
        /// <returns> A value indicating whether the share was successfully converted.</returns>
        public async Task<bool> ConvertToIpv6ShareAsync(Device device, NetworkShare networkShare, Device nvrDevice)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(networkShare, nameof(networkShare));
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));

            try
            {
                Log.Info($"Preparing to convert share on {device} at NVR {nvrDevice}.");
                // The model comes straight from the caller's values. This skips the cache lookup,
                // the basic requirement checks and the cache refresh that the single-argument
                // overload performs.
                var deviceAndNvrIpv4NetworkShare = new ConvertShareModel(device, networkShare, nvrDevice);
                return await this.ConvertToIpv6ShareAsync(deviceAndNvrIpv4NetworkShare);
            }
            catch (PostFirmwareOperationException exception)
            {
                // Only PostFirmwareOperationException becomes false. VapixException and any other
                // exception propagate.
                Log.Warn($"Failed to convert share on {device}. {exception}.");
            }

            return false;
        }

        private async Task<bool> ConvertToIpv6ShareAsync(ConvertShareModel convertShareModel)
        {
            var device = convertShareModel.Device;
            var nvrDevice = convertShareModel.NvrDevice;
            // NVR preparation starts before any requirement is checked, so it runs even when the
            // device later proves unsuitable. CanConvertStorageAsync awaits the task.
            var nvrIpv6SupportTask = this.nvrIpv6Service.PrepareNvrForIpv6StorageAsync(nvrDevice);

            if (await this.CanConvertStorageAsync(device, nvrDevice, nvrIpv6SupportTask))
            {
                Log.Info($"Converting storage for device {device}. Attempting to convert share to IPv6.");
                return await this.ConvertStorageToIpv6PerDeviceAsync(convertShareModel);
            }

            return false;
        }

        private async Task RefreshNvrInfoCachesAsync(Device device)
        {
            // One refresh task is started per camera on the device, and they run concurrently.
            // With no cameras, WhenAll completes at once.
            var tasks = new List<Task>();
            foreach (var camera in this.cameraService.GetCamerasForDevice(device))
            {
                tasks.Add(this.nvrInfoCache.RefreshAsync(camera));
            }

            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception exception) when (exception.IsNotFatal())
            {
                Log.Warn($"Failed to refresh cache for {device} after convert operation. {exception}");
                // The failure is logged and rethrown, so the caller sees an exception even though
                // the share was already converted. Fatal exceptions skip the filter and the log.
                throw;
            }
        }

        private Task<bool> ConvertStorageToIpv6PerDeviceAsync(ConvertShareModel convertShareModel)
        {
            return Log.Context(async () =>
            {
                Log.Info($"Attempting to convert to IPv6 storage for {convertShareModel}.");
                var device = convertShareModel.Device;
                var nvrDevice = convertShareModel.NvrDevice;
                // This is captured before anything changes, so recordings that were already
                // stopped elsewhere are neither stopped here nor restarted in the finally block.
                var recordingsWasStoppedOutsideScope = this.recordingController.HasStoppedRecordings(device);

                try
                {
                    // The NVR's own record of the share is found by the device serial number. If
                    // it is missing, the method aborts before the device's share is touched.
                    var existingNvrShare = await this.nvrNetworkShareClient.TryGetExistingShareAsync(nvrDevice, device.SerialNumber);
                    if (existingNvrShare == null)
                    {
                        Log.Warn($"The existing network share on {device} could not be found, aborting.");
                        return false;
                    }

                    if (recordingsWasStoppedOutsideScope == false)
                    {
                        await this.recordingController.StopRecordingAsync(device);
                    }

                    // From this point a failure leaves the device without its previous share,
                    // because none of the catch blocks adds it back.
                    await this.prepareStorageService.UnbindAndRemoveExistingNetworkShareAsync(device, convertShareModel.NetworkShare.NiceName);
                    var updatedNetworkShare = await this.TryCreateNewNetworkShareInfoAsync(convertShareModel, existingNvrShare);
                    if (updatedNetworkShare == null)
                    {
                        Log.Warn($"Failed to update NVR network share for {convertShareModel}.");
                        // A null update is turned into NvrException, which the catch below wraps
                        // in PostFirmwareOperationException.
                        throw new NvrException(FormattableString.Invariant($"Failed to update NVR network share for {convertShareModel}."));
                    }

                    // The result is only logged; the conversion goes on even when it is false.
                    var isIpv6Enabled = await this.ipv6DeviceStorageService.EnableIpv6AndWaitForDeviceAsync(device);
                    Log.Info($"Enabled IPv6 for {device} result '{isIpv6Enabled}'.");

                    // Needs to query this here due to the device may have changed address during reboot
                    var connectionInfo = this.connectionInfoCache.GetConnectionInfo(nvrDevice);
                    // The updated share still carries the address from the device's original
                    // share. If the NVR's cached connection address now differs, for example after
                    // the NVR's address changed during the device reboot, the address is replaced.
                    if (!connectionInfo.Address.Equals(updatedNetworkShare.Address))
                    {
                        Log.Info($"NVR {nvrDevice} has switched address. Updating network share info address.");
                        updatedNetworkShare = CreateUpdatedNetworkShare(updatedNetworkShare, connectionInfo);
                    }

                    await this.prepareStorageService.AddAndMountNewNetworkShareAsync(device, updatedNetworkShare);
                    return true;
                }
                catch (PrepareStorageException exception)
                {
                    Log.Warn($"Failed to convert storage for {convertShareModel}. {exception}.");
                    // Wrapping lets the three-argument overload report this as false instead of an
                    // exception.
                    throw new PostFirmwareOperationException($"Prepare storage failed for {convertShareModel}.", exception);
                }
                catch (NvrException exception)
                {
                    Log.Warn($"Failed to update NVR storage for {convertShareModel}. {exception}.");
                    throw new PostFirmwareOperationException($"NVR configuration failed when converting storage for {convertShareModel}.", exception);
                }
                catch (VapixException exception)
                {
                    Log.Warn($"Request failed for {convertShareModel}. {exception}.");
                    // Vapix failures are rethrown unwrapped, so neither public overload turns them
                    // into false.
                    throw;
                }
                finally
                {
                    // This runs on every exit, including the early return and thrown exceptions.
                    if (recordingsWasStoppedOutsideScope == false)
                    {
                        await this.recordingController.StartRecordingAsync(convertShareModel.Device);
                    }
                }
            });
        }

        /// <summary>
        /// Copies every field of the share except the address, which is taken from the NVR's
        /// current connection info.
        /// </summary>
        private static NetworkShareInfo CreateUpdatedNetworkShare(NetworkShareInfo networkShareInfo, ConnectionInfo connectionInfo)
        {
            return new NetworkShareInfo(
                networkShareInfo.NiceName,
                connectionInfo.Address,
                networkShareInfo.ShareName,
                networkShareInfo.UserName,
                networkShareInfo.Password);
        }

        private async Task<NetworkShareInfo> TryCreateNewNetworkShareInfoAsync(ConvertShareModel convertShareModel, ListedNvrNetworkShare networkShare)
        {
            // Null means the NVR could not update its share; the caller turns that into
            // NvrException.
            var nvrShareUpdateInfo = await this.nvrNetworkShareClient.TryCreateUpdatedNvrNetworkShareAsync(convertShareModel.NvrDevice, networkShare);
            if (nvrShareUpdateInfo == null)
            {
                return null;
            }

            // Nice name, address and share name come from the device's current share, while user
            // name and password come from the NVR's updated share.
            var vapixShare = convertShareModel.NetworkShare;
            return new NetworkShareInfo(
                vapixShare.NiceName,
                vapixShare.Address,
                vapixShare.Share,
                nvrShareUpdateInfo.UserName,
                nvrShareUpdateInfo.SharePassword);
        }

        private async Task<bool> CanConvertStorageAsync(Device device, Device nvrDevice, Task<bool> nvrIpv6SupportTask)
        {
            Log.Info("Checking requirements for converting IPv4 share to IPv6 " + $"for device {device} and NVR {nvrDevice}.");
            // Awaiting here surfaces any exception thrown by the NVR preparation started earlier.
            var isNvrIpv6Supported = await nvrIpv6SupportTask;
            var isIpv6SupportedDevice = await this.ipAddressDeviceClient.IsIpv6StorageSupportedAsync(device);
            var deviceVapixAddress = this.cameraConverter.ToVapixDevice(device).Address;
            var nvrConnectionAddress = this.connectionInfoCache.GetConnectionInfo(nvrDevice).Address;
            bool isSameSubnet;

            var deviceSubnet = await this.TryGetDeviceSubnetAsync(device);
            isSameSubnet = NetworkUtilities.IsIpv4AddressesInSameSubnet(deviceVapixAddress, nvrConnectionAddress, deviceSubnet);

            // All three conditions must hold; the log below reports each one so a refusal can be
            // traced.
            if (isNvrIpv6Supported && isIpv6SupportedDevice && isSameSubnet)
            {
                return true;
            }

            Log.Info($"Requirements are not met for {device}. " +
                     $"IPv6 Support Device '{isIpv6SupportedDevice}'. " +
                     $"IPv6 Support NVR '{isNvrIpv6Supported}'. " +
                     $"Same Subnet '{isSameSubnet}'.");
            return false;
        }

        private async Task<ConvertShareModel> TryGetDeviceAndNvrIpv4NetworkShareAsync(Device device)
        {
            // The "as" cast yields null for any other NvrInfoBase type, such as
            // InaccessibleNvrInfo or AccessibleWizardNvrInfo. That case is treated like having no
            // share.
            var nvrInfo = await this.nvrInfoCache.GetNvrInfoByCameraSerialAsync(device.SerialNumber) as AccessibleDeviceNvrInfo;
            bool hasNoNetShare = (nvrInfo == null);
            // Only the Ok and InMaintenance statuses allow conversion.
            bool isInvalidConnectionStatus = !this.connectionStatusService.HasStatus(device, ConnectionStatus.Ok, ConnectionStatus.InMaintenance);
            // The null check keeps this from dereferencing a missing nvrInfo. A link-local IPv6
            // share address means the share is already converted.
            bool isIpv6NetworkShare = nvrInfo != null && LinkLocalIdentifier.IsIpv6LinkLocalAddress(nvrInfo.NetworkShare.Address);

            // Should not convert if:
            // The device does not have a share or does not have a valid connection status or has an IPv6 share.
            if (hasNoNetShare || isInvalidConnectionStatus || isIpv6NetworkShare)
            {
                Log.Info($"Device {device} did not fulfill basic requirements." +
                $"Share on accessible NVR: '{!hasNoNetShare}', " +
                $"Valid Connection Status: '{!isInvalidConnectionStatus}', " +
                $"Is IPv6 Share: '{isIpv6NetworkShare}'");
                return null;
            }

            return new ConvertShareModel(device, nvrInfo.NetworkShare, nvrInfo.NvrDevice);
        }

        private async Task<string> TryGetDeviceSubnetAsync(Device device)
        {
            try
            {
                // Only VapixException is swallowed and turned into a null subnet; other exceptions
                // propagate to CanConvertStorageAsync.
                return await this.ipAddressDeviceClient.GetSubnetMaskForIpAddressAsync(device);
            }
            catch (VapixException exception)
            {
                Log.Warn($"Failed to retrieve subnet for {device}, {exception}.");
            }

            return null;
        }
    }
}
