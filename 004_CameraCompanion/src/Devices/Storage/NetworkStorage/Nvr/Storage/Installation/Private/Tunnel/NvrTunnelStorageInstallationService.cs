/*
 * Installs tunnel-based recording for a set of cameras that share one NVR. Cameras are grouped by
 * serial number. For the first camera of each group, IPv6 is enabled, a tunnel device is created
 * or updated on the NVR, and a storage volume is created or updated, matched against a volume list
 * read once at the start. The serials of successful groups are then sent to the gateway in a
 * single call. If that call fails, every camera is reported as failed. Otherwise, the first camera
 * of each successful group has its cached connection info replaced with tunnel details.
 */
using Axis.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway;
using CameraCompanion.SecurityMode;
using CameraCompanion.SetupWizard;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private.Tunnel
{
    internal class NvrTunnelStorageInstallationService : NvrStorageInstallerPluginBase<StreamStorageInfo>, INvrTunnelStorageInstallationService
    {
        private readonly INvrTunnelStorageService nvrTunnelStorageService;
        private readonly INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper;
        private readonly INvrGatewayConfigurationService nvrGatewayConfigurationService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IIpv6DeviceStorageService ipv6DeviceStorageService;
        private readonly ITrustedGatewayCertificateCache trustedGatewayCertificateCache;

        public NvrTunnelStorageInstallationService(
            INvrTunnelStorageService nvrTunnelStorageService,
            INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper,
            INvrGatewayConfigurationService nvrGatewayConfigurationService,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IIpv6DeviceStorageService ipv6DeviceStorageService,
            ITrustedGatewayCertificateCache trustedGatewayCertificateCache)
        {
            this.nvrTunnelStorageService = nvrTunnelStorageService;
            this.nvrStorageVolumeClientWrapper = nvrStorageVolumeClientWrapper;
            this.nvrGatewayConfigurationService = nvrGatewayConfigurationService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.ipv6DeviceStorageService = ipv6DeviceStorageService;
            this.trustedGatewayCertificateCache = trustedGatewayCertificateCache;
        }

        /// <summary>
        /// The camera list must be non-empty: First throws on an empty sequence, and the cast
        /// throws if the first camera's storage info is not a StreamStorageInfo. maxAge is passed
        /// unchanged to every volume create or update.
        /// </summary>
        protected override async Task<IEnumerable<CameraInstallResult>> InstallStoragePerNvrAsync(
            IEnumerable<WizardCamera> camerasToBeInstalledOnThisNvr, string sitePassword, CancellationToken ct,
            int maxAge = 30)
        {
            StreamStorageInfo nonCameraSpecificNvrInformation =
                (StreamStorageInfo)camerasToBeInstalledOnThisNvr.First().StorageInformation;
            Device nvrDevice = nonCameraSpecificNvrInformation.NvrDevice;

            // A missing IPv6 address on the NVR is only logged; installation continues regardless.
            if ((await deviceConnectionInfoCache.GetAsync(nvrDevice)).Ipv6Address == null)
            {
                Log.Warn($"IPv6 not enabled on {nonCameraSpecificNvrInformation.NvrDevice}.");
            }

            try
            {
                return await InstallCamerasOnNvrAsync(
                    camerasToBeInstalledOnThisNvr, sitePassword, maxAge, nvrDevice, ct);
            }
            catch (NvrException e)
            {
                // Only NvrException is turned into failed results; exceptions of other types from
                // the install propagate.
                Log.Warn("Failed to prepare tunnel storage on NVR:" +
                         $" {nonCameraSpecificNvrInformation.NvrDevice}. {e}");
                return CreateFailedInstallResults(camerasToBeInstalledOnThisNvr);
            }
        }

        private async Task<IEnumerable<CameraInstallResult>> InstallCamerasOnNvrAsync(
            IEnumerable<WizardCamera> camerasToBeInstalledOnThisNvr, string sitePassword, int maxAge,
            Device nvrDevice,
            CancellationToken ct)
        {
            var result = new List<CameraInstallResult>();

            // Example: entries with serials A, A and B give two groups, so two device installs and
            // three results.
            var devicesToBeInstalledOnThisNvr =
                camerasToBeInstalledOnThisNvr.GroupBy(camera => camera.SerialNumber).ToList();

            Log.Debug("Prepare NVR tunnel storage.");
            // Listed once, before any group is installed, so volumes created in the loop below are
            // not in this list.
            IEnumerable<NvrStorageVolumeInfo> storageVolumes =
                await nvrStorageVolumeClientWrapper.ListStorageVolumesAsync(nvrDevice, ct);

            foreach (IEnumerable<WizardCamera> deviceCameraList in devicesToBeInstalledOnThisNvr)
            {
                // Groups are installed one after another. A group that reports failure adds failed
                // results for its entries and the loop moves on.
                List<CameraInstallResult> deviceStorageResults = await InstallCameraOnNvrAsync(
                        sitePassword, maxAge, nvrDevice, deviceCameraList, storageVolumes, ct);

                result.AddRange(deviceStorageResults);
            }

            // Deferred query: it is evaluated again for each camera in the filters below, which is
            // fine because result no longer changes at that point.
            IEnumerable<string> successfullyInstalledCameras = result
                .Where(r => r.StorageInformation is not FailedStorageInfo)
                .Select(r => r.SerialNumber);

            // This filters the original list rather than the groups, so a serial appears once per
            // entry. With A, A, B all successful, A is passed twice.
            IEnumerable<string> toBeAdded = camerasToBeInstalledOnThisNvr
                .Where(c => successfullyInstalledCameras.Contains(c.SerialNumber)).Select(c => c.SerialNumber);

            // If the gateway rejects the device list, every camera on this recorder is reported as
            // failed, including ones whose volume succeeded, and no cached connection is pointed at
            // the tunnel.
            if (await nvrGatewayConfigurationService.AddDevicesAsync(nvrDevice, toBeAdded, ct) == GatewayConfigurationResult.Failed)
            {
                return CreateFailedInstallResults(camerasToBeInstalledOnThisNvr);
            }

            // Only the first entry of each successful group updates the cache, which is read by
            // serial number, and all entries in a group share that serial.
            foreach (WizardCamera wizardCamera in devicesToBeInstalledOnThisNvr.Select(d => d.First()).Where(c => successfullyInstalledCameras.Contains(c.SerialNumber)))
            {
                // Same cast as in InstallCameraOnNvrAsync, so it holds for any camera that reached
                // this point.
                await UpdateConnectionInfoAsync(wizardCamera, nvrDevice, (StreamStorageInfo)wizardCamera.StorageInformation);
            }

            return result;
        }

        private async Task<List<CameraInstallResult>> InstallCameraOnNvrAsync(
            string sitePassword,
            int maxAge,
            Device nvrDevice,
            IEnumerable<WizardCamera> deviceCameraList,
            IEnumerable<NvrStorageVolumeInfo> storageVolumes,
            CancellationToken ct)
        {
            // Only the first entry's serial and storage info drive the install; the other entries
            // of the group share its outcome.
            var wizardCamera = deviceCameraList.First();
            string cameraSerial = wizardCamera.SerialNumber;
            StreamStorageInfo info = (StreamStorageInfo)wizardCamera.StorageInformation;
            // IPv6 is enabled before the tunnel device is created. An exception here is not turned
            // into a failed result and leaves this method.
            await ipv6DeviceStorageService.EnableIpv6AndWaitForDeviceAsync(wizardCamera, ct);

            // The tunnel device must succeed before any volume work; on false, the volume step is
            // skipped.
            if (!await CreateOrUpdateDeviceAsync(info, wizardCamera, sitePassword, ct))
            {
                return GetFailedStorageInfo(deviceCameraList);
            }

            if (!await SetupVolumeAsync(nvrDevice, storageVolumes, cameraSerial, ct, maxAge))
            {
                return GetFailedStorageInfo(deviceCameraList);
            }

            // Connection info is updated by the caller, only once the gateway has also taken the
            // device.
            return deviceCameraList.Select(camera => new CameraInstallResult(camera, info)).ToList();
        }

        private static List<CameraInstallResult> GetFailedStorageInfo(IEnumerable<WizardCamera> deviceCameraList)
        {
            // One failure result per entry, all with the same message, so the group contributes as
            // many results as it has entries.
            return deviceCameraList.Select(camera =>
                new CameraInstallResult(camera, new FailedStorageInfo("Storage setup failed."))).ToList();
        }

        private async Task UpdateConnectionInfoAsync(WizardCamera wizardCamera, Device nvrDevice,
            IStorageInformationWithNvrDevice info)
        {
            // The existing cached entry is the base, and With replaces only its external device
            // info.
            DeviceConnectionInfo old = await deviceConnectionInfoCache.GetAsync(wizardCamera.SerialNumber);

            // If the NVR has no trusted gateway certificate in the cache, the tunnel info gets a
            // null thumbprint.
            bool exists =
                trustedGatewayCertificateCache.TryGetCertificate(nvrDevice.SerialNumber,
                    out CertificateInfo nvrTunnelCertificate);

            // Tunnel ports 8080 and 8443 are fixed here, and the NVR serial is taken from the
            // storage info rather than from nvrDevice.
            deviceConnectionInfoCache.AddOrUpdate(old.With(externalDeviceInfo: new TunnelInfo(
                info.NvrDevice.SerialNumber,
                8080u,
                8443u,
                exists ? nvrTunnelCertificate.Thumbprint : null)));
        }

        private async Task<bool> SetupVolumeAsync(Device nvrDevice, IEnumerable<NvrStorageVolumeInfo> storageVolumes,
            string cameraSerial, CancellationToken ct, int maxAge = 30)
        {
            // A volume matches when its MacAddress equals the camera serial. With two matches,
            // only the first is updated.
            NvrStorageVolumeInfo? existingStorageVolume
                = storageVolumes.FirstOrDefault(v => v.MacAddress == cameraSerial);

            // Both branches reduce to a bool: the update's return value or the create result's
            // Success flag.
            return existingStorageVolume != null
                ? await UpdateVolumeAsync(nvrDevice, existingStorageVolume, ct, maxAge)
                : (await CreateVolumeAsync(nvrDevice, cameraSerial, ct, maxAge)).Success;
        }

        private async Task<bool> CreateOrUpdateDeviceAsync(StreamStorageInfo info, WizardCamera wizardCamera,
            string sitePassword, CancellationToken ct)
        {
            // ShouldBeUpdated on the storage info chooses between updating and creating the tunnel
            // device; the service's bool is returned as is.
            return info.ShouldBeUpdated
                ? await nvrTunnelStorageService.UpdateTunnelDeviceAsync(info.NvrDevice, wizardCamera.SerialNumber,
                    sitePassword, ct)
                : await nvrTunnelStorageService.CreateTunnelDeviceAsync(info.NvrDevice, wizardCamera.SerialNumber,
                    sitePassword, ct);
        }

        private async Task<CreateStorageVolumeResult> CreateVolumeAsync(Device nvrDevice, string cameraSerial,
            CancellationToken ct, int maxAge = 30)
        {
            Log.Info(string.Format(
                CultureInfo.InvariantCulture,
                $"Creating volume for {cameraSerial} on {nvrDevice} with max age {maxAge}"
            ));

            CreateStorageVolumeResult createStorageVolumeResult
                = await nvrStorageVolumeClientWrapper.CreateStorageVolumeAsync(nvrDevice, cameraSerial, maxAge, ct);

            // A failed create is logged and returned, not thrown, so the caller marks the whole
            // group as failed.
            if (createStorageVolumeResult.Success == false)
            {
                Log.Warn($"Failed to create volume on {nvrDevice} for {cameraSerial}.");
            }

            return createStorageVolumeResult;
        }

        private async Task<bool> UpdateVolumeAsync(Device nvrDevice, NvrStorageVolumeInfo existingStorageVolume,
            CancellationToken ct, int maxAge = 30)
        {
            Log.Info(string.Format(
                CultureInfo.InvariantCulture,
                $"Updating volume {existingStorageVolume.StorageId} with max age {maxAge}"
            ));
            bool updateStorageVolumeResult = await nvrStorageVolumeClientWrapper.UpdateStorageVolumeAsync(
                nvrDevice,
                existingStorageVolume.StorageId,
                maxAge, ct);

            // As with creation, a failed update is only logged, and the false result fails the
            // group.
            if (!updateStorageVolumeResult)
            {
                Log.Warn($"Failed to update volume on {nvrDevice} for {existingStorageVolume.StorageId}.");
            }

            return updateStorageVolumeResult;
        }
    }
}
