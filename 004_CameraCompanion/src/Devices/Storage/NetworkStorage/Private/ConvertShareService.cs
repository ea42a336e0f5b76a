/*
 * Converts a device's network share on an NVR from an IPv4 address to an IPv6 one. Either public
 * entry point builds a ConvertShareModel, starts NVR IPv6 preparation, and checks that both sides
 * support IPv6 storage and that the device and NVR share an IPv4 subnet. If they do, recording is
 * paused unless it was already stopped elsewhere. The old share is then unbound and removed, the
 * NVR issues updated credentials, and IPv6 is enabled on the device. The new share is added and
 * mounted, with its address corrected if the NVR's cached address changed. After a successful
 * conversion through the device-only entry point, the NVR share cache is refreshed for each camera
 * of the device.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Firmware.PostOperations;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.Storage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using NvrException = CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrException;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using AccessibleDeviceNvrInfo = CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info.AccessibleDeviceNvrInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using Common.Net;
using Axis.Vapix;
using Axis.Vapix.Shares;
using Device = CameraCompanion.Devices.Device;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Private
{
    /// <summary>
    /// The class keeps only readonly references to injected services, so one shared instance
    /// carries no per-call state of its own.
    /// </summary>
    [SingleInstance]
    internal class ConvertShareService : IConvertShareService
    {
        private readonly ICameraService cameraService;
        private readonly IIpAddressDeviceClient ipAddressDeviceClient;
        private readonly INvrIpv6InstallationService nvrIpv6InstallationService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IPrepareStorageService prepareStorageService;
        private readonly INvrNetworkShareInfoCache nvrNetworkShareInfoCache;
        private readonly INvrStorageService nvrStorageService;
        private readonly IIpv6DeviceStorageService ipv6DeviceStorageService;
        private readonly IRecordingController recordingController;
        /// <summary>
        /// Read twice per conversion: once for the NVR address in the subnet check and once after
        /// IPv6 is enabled, to detect an NVR address change.
        /// </summary>
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IConnectionStatusService connectionStatusService;

        public ConvertShareService(ICameraService cameraService,
                                   IIpAddressDeviceClient ipAddressDeviceClient,
                                   INvrIpv6InstallationService nvrIpv6InstallationService,
                                   IToVapixDeviceConverter toVapixDeviceConverter,
                                   IPrepareStorageService prepareStorageService,
                                   INvrNetworkShareInfoCache nvrNetworkShareInfoCache,
                                   IConnectionStatusService connectionStatusService,
                                   INvrStorageService nvrStorageService,
                                   IIpv6DeviceStorageService ipv6DeviceStorageService,
                                   IRecordingController recordingController,
                                   IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.cameraService = cameraService;
            this.ipAddressDeviceClient = ipAddressDeviceClient;
            this.nvrIpv6InstallationService = nvrIpv6InstallationService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.prepareStorageService = prepareStorageService;
            this.nvrNetworkShareInfoCache = nvrNetworkShareInfoCache;
            this.connectionStatusService = connectionStatusService;
            this.nvrStorageService = nvrStorageService;
            this.ipv6DeviceStorageService = ipv6DeviceStorageService;
            this.recordingController = recordingController;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        /// <summary>
        /// Looks the share and NVR up from the cache, then converts. It returns false when the
        /// device fails the basic checks or the conversion requirements. Unlike the overload below,
        /// it does not catch PostFirmwareOperationException, so conversion failures reach the
        /// caller as exceptions.
        /// </summary>
        public async Task<bool> ConvertToIpv6ShareAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var convertShareModel = await TryGetDeviceAndNvrIpv4NetworkShareAsync(device);
            if (convertShareModel == null)
            {
                return false;
            }

            var wasSuccessful = await ConvertToIpv6ShareAsync(convertShareModel, ct);
            if (wasSuccessful)
            {
                Log.Info($"Refreshing caches for cameras on device {device}.");
                // The cached NVR share info still describes the old IPv4 share, so it is reloaded.
                // A refresh failure is rethrown even though the conversion itself has already
                // succeeded.
                await RefreshNvrInfoCachesAsync(device);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses a share and NVR supplied by the caller, skipping the cache lookup and basic checks.
        /// PostFirmwareOperationException becomes false. VapixException still propagates, and no
        /// cache refresh is done here.
        /// </summary>
        public async Task<bool> ConvertToIpv6ShareAsync(Device device, NetworkShare networkShare, Device nvrDevice, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(networkShare, nameof(networkShare));
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));

            try
            {
                Log.Info($"Preparing to convert share on {device} at NVR {nvrDevice}.");

                var convertShareModel = new ConvertShareModel(device, networkShare, nvrDevice);
                return await ConvertToIpv6ShareAsync(convertShareModel, ct);
            }
            catch (PostFirmwareOperationException e)
            {
                Log.Warn($"Failed to convert share on {device}. {e}.");
            }

            return false;
        }

        private async Task<bool> ConvertToIpv6ShareAsync(ConvertShareModel convertShareModel, CancellationToken ct)
        {
            var device = convertShareModel.Device;
            var nvrDevice = convertShareModel.NvrDevice;

            // The NVR preparation is requested before the requirements are checked. It therefore
            // runs even when the device later turns out not to qualify.
            var nvrToIpv6ReadyTask = nvrIpv6InstallationService.PrepareNvrForIpv6StorageAsync(nvrDevice, ct);

            if (await CanConvertStorageAsync(device, nvrDevice, nvrToIpv6ReadyTask, ct))
            {
                Log.Info($"Converting storage for device {device}. Attempting to convert share to IPv6.");
                return await ConvertStorageToIpv6PerDeviceAsync(convertShareModel, ct);
            }

            return false;
        }

        /// <summary>
        /// Starts one refresh per camera with no cancellation and awaits them together. WhenAll
        /// rethrows the first failure, which is logged and rethrown; fatal exceptions bypass the
        /// log.
        /// </summary>
        private async Task RefreshNvrInfoCachesAsync(Device device)
        {
            var tasks = new List<Task>();
            foreach (var camera in cameraService.GetCamerasForDevice(device))
            {
                tasks.Add(nvrNetworkShareInfoCache.RefreshAsync(camera, CancellationToken.None));
            }

            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                Log.Warn($"Failed to refresh cache for {device} after convert operation. {e}");
                throw;
            }
        }

        private Task<bool> ConvertStorageToIpv6PerDeviceAsync(ConvertShareModel convertShareModel, CancellationToken ct)
        {
            // The whole conversion runs inside Log.Context, so its log lines share one logging
            // context.
            return Log.Context(async () =>
            {
                Log.Info($"Attempting to convert to IPv6 storage for {convertShareModel}.");

                var device = convertShareModel.Device;
                var nvrDevice = convertShareModel.NvrDevice;

                // Captured before the try so that the stop and the restart in finally follow the
                // same decision. Recordings stopped by someone else are neither stopped again nor
                // resumed here.
                var recordingsWasStoppedOutsideScope = recordingController.HasStoppedRecordings(device.SerialNumber);

                try
                {
                    // The NVR's existing share is looked up before anything on the device changes.
                    // If it is missing, the method returns false with the device share still in
                    // place.
                    var existingNvrShare = await nvrStorageService.TryGetExistingShareAsync(nvrDevice, device.SerialNumber);
                    if (existingNvrShare == null)
                    {
                        Log.Warn($"The existing network share on {device} could not be found, aborting.");
                        return false;
                    }

                    if (!recordingsWasStoppedOutsideScope)
                    {
                        await recordingController.StopRecordingAsync(device);
                    }

                    // The old share is removed before new credentials exist. If the NVR update
                    // below fails, the device is left without its previous share.
                    await prepareStorageService.UnbindAndRemoveExistingNetworkShareAsync(device, convertShareModel.NetworkShare.NiceName, ct);

                    var newNetworkShareInfo = await TryCreateNewNetworkShareInfoAsync(convertShareModel, existingNvrShare);
                    if (newNetworkShareInfo == null)
                    {
                        Log.Warn($"Failed to update NVR network share for {convertShareModel}.");
                        // Thrown inside the try, so the NvrException handler below turns it into a
                        // PostFirmwareOperationException.
                        throw new NvrException(FormattableString.Invariant($"Failed to update NVR network share for {convertShareModel}."));
                    }

                    // The result is only logged; the conversion continues whatever it reports.
                    var deviceIpv6Support = await ipv6DeviceStorageService.EnableIpv6AndWaitForDeviceAsync(device, ct);
                    Log.Info($"Enabled IPv6 for {device} result '{deviceIpv6Support}'.");

                    var nvrConnectionInfo = await deviceConnectionInfoCache.GetAsync(nvrDevice);
                    // The NVR's cached address is compared with the address copied from the
                    // device's old share. For example, a cache holding an address different from
                    // the share's address leads to a rebuilt share info carrying the cache's
                    // address.
                    if (!nvrConnectionInfo.Address.Equals(newNetworkShareInfo.Address))
                    {
                        Log.Info($"NVR {nvrDevice} has switched address. Updating network share info address.");
                        newNetworkShareInfo = CreateUpdatedNetworkShare(newNetworkShareInfo, nvrConnectionInfo);
                    }

                    await prepareStorageService.AddAndMountNewNetworkShareAsync(device, newNetworkShareInfo, ct);

                    return true;
                }
                catch (PrepareStorageException e)
                {
                    Log.Warn($"Failed to convert storage for {convertShareModel}. {e}.");
                    throw new PostFirmwareOperationException($"Prepare storage failed for {convertShareModel}.", e);
                }
                catch (NvrException e)
                {
                    Log.Warn($"Failed to update NVR storage for {convertShareModel}. {e}.");
                    throw new PostFirmwareOperationException($"NVR configuration failed when converting storage for {convertShareModel}.", e);
                }
                catch (VapixException e)
                {
                    Log.Warn($"Request failed for {convertShareModel}. {e}.");
                    throw;
                }
                finally
                {
                    // Runs on success, early return and exceptions alike, so recording paused by
                    // this method is restarted on every exit path.
                    if (!recordingsWasStoppedOutsideScope)
                    {
                        await recordingController.StartRecordingAsync(convertShareModel.Device);
                    }
                }
            });
        }

        /// <summary>
        /// Copies every field except the address, which is replaced by the NVR's current connection
        /// address.
        /// </summary>
        private static NetworkShareInfo CreateUpdatedNetworkShare(NetworkShareInfo networkShareInfo, ConnectionInfo connectionInfo)
        {
            return new NetworkShareInfo(networkShareInfo.NiceName, connectionInfo.Address, networkShareInfo.ShareName, networkShareInfo.UserName, networkShareInfo.Password);
        }

        /// <summary>
        /// Asks the NVR for updated share parameters without cancellation. Name, address and share
        /// come from the model's NetworkShare, held here in the local named device; only the user
        /// name and password come from the NVR. Returns null when the NVR returns null.
        /// </summary>
        private async Task<NetworkShareInfo> TryCreateNewNetworkShareInfoAsync(ConvertShareModel convertShareModel, NvrListedNetworkShareInfo networkShare)
        {
            var updatedParameters = await nvrStorageService.CreateUpdatedNvrNetworkShareAsync(convertShareModel.NvrDevice, networkShare, CancellationToken.None);

            if (updatedParameters == null)
            {
                return null;
            }

            var device = convertShareModel.NetworkShare;

            return new NetworkShareInfo(device.NiceName, device.Address, device.Share, updatedParameters.UserName, updatedParameters.Password);
        }

        private async Task<bool> CanConvertStorageAsync(Device device, Device nvrDevice, Task<bool> nvrIpv6SupportTask, CancellationToken ct)
        {
            Log.Info("Checking requirements for converting IPv4 share to IPv6 " +
                     $"for device {device} and NVR {nvrDevice}.");

            // Every check is evaluated without short-circuiting, so the log line below can report
            // all three results.
            var isNvrIpv6Supported = await nvrIpv6SupportTask;
            var isIpv6SupportedDevice = await ipAddressDeviceClient.IsIpv6StorageSupportedAsync(device, ct);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            string ip = vapixDevice.Address;

            var nvrConnectionInfo = await deviceConnectionInfoCache.GetAsync(nvrDevice);
            var nvrIp = nvrConnectionInfo.Address;

            // Null when the subnet query fails with a VapixException; the null mask is passed on
            // to the subnet comparison as it is.
            string deviceSubnet = await TryGetDeviceSubnetAsync(device, ct);
            var isSameSubnet = NetworkUtilities.IsIpv4AddressesInSameSubnet(ip, nvrIp, deviceSubnet);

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

        /// <summary>
        /// Reads the device's NVR info from the cache. Returns null when that info is not
        /// accessible NVR info, when the device's status is neither Ok nor InMaintenance, or when
        /// the share already uses an IPv6 link-local address.
        /// </summary>
        private async Task<ConvertShareModel> TryGetDeviceAndNvrIpv4NetworkShareAsync(Device device)
        {
            // The as cast turns any other NVR info type into null, which is counted the same as no
            // NVR at all.
            var nvrInfo = await nvrNetworkShareInfoCache.GetNvrInfoByCameraSerialAsync(device.SerialNumber) as AccessibleDeviceNvrInfo;

            var wasNotAccessibleOnAnyNvr = nvrInfo == null;
            var hasNoConnectionStatus = !connectionStatusService.HasStatus(device.SerialNumber, ConnectionStatus.Ok, ConnectionStatus.InMaintenance);
            // The null guard keeps the address check from dereferencing missing NVR info. A
            // link-local share is treated as already converted.
            var isNetworkShareOnLinkLocalAddress = nvrInfo != null && LinkLocalIdentifier.IsIpv6LinkLocalAddress(nvrInfo.NetworkShare.Address);

            if (wasNotAccessibleOnAnyNvr || hasNoConnectionStatus || isNetworkShareOnLinkLocalAddress)
            {
                Log.Info($"Device {device} did not fulfill basic requirements." +
                         $"Share on accessible NVR: '{!wasNotAccessibleOnAnyNvr}', " +
                         $"Valid Connection Status: '{!hasNoConnectionStatus}', " +
                         $"Is IPv6 Share: '{isNetworkShareOnLinkLocalAddress}'");
                return null;
            }

            return new ConvertShareModel(device, nvrInfo.NetworkShare, nvrInfo.NvrDevice);
        }

        /// <summary>
        /// Only VapixException is swallowed and mapped to null; any other failure propagates to the
        /// requirement check.
        /// </summary>
        private async Task<string> TryGetDeviceSubnetAsync(Device device, CancellationToken ct)
        {
            try
            {
                return await ipAddressDeviceClient.GetSubnetMaskForIpAddressAsync(device, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to retrieve subnet for {device}, {e}.");
                return null;
            }
        }
    }
}
