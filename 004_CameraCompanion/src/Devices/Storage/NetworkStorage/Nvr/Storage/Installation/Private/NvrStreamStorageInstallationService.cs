/*
 * Installs stream storage for cameras on an NVR by registering each camera as a device there and,
 * depending on what the NVR supports, either marking the camera as a recorded-video source or
 * giving it a storage volume and gateway tunnel. Cameras are grouped by serial number, so each
 * physical device is set up once and its result is copied to every camera entry sharing that
 * serial. When the NVR reports the "disk-management" API, no volume or gateway step is done.
 * Otherwise volumes are listed once, each device gets its volume, the gateway registers the
 * successful devices, and only then is the cached connection info switched to a tunnel.
 */
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway;
using CameraCompanion.SecurityMode;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private
{
	/// <summary>
	/// Holds no mutable state of its own; all progress lives in the NVR and in the injected caches.
	/// </summary>
	internal class NvrStreamStorageInstallationService : NvrStorageInstallerPluginBase<StreamStorageInfo>, INvrStreamStorageInstallationService
	{
		private readonly INvrStorageDeviceService nvrStorageDeviceService;
		private readonly INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper;
		private readonly INvrGatewayConfigurationService nvrGatewayConfigurationService;
		/// <summary>
		/// Shared connection cache, written by both install paths so later connections use either
		/// the recorded-video or the tunnel info.
		/// </summary>
		private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
		private readonly IIpv6DeviceStorageService ipv6DeviceStorageService;
		private readonly ITrustedGatewayCertificateCache trustedGatewayCertificateCache;
		private readonly IApiService apiService;
		private readonly IPasswordService passwordService;

		public NvrStreamStorageInstallationService(INvrStorageDeviceService nvrStorageDeviceService,
			INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper,
			INvrGatewayConfigurationService nvrGatewayConfigurationService,
			IDeviceConnectionInfoCache deviceConnectionInfoCache,
			IIpv6DeviceStorageService ipv6DeviceStorageService,
			ITrustedGatewayCertificateCache trustedGatewayCertificateCache,
			IApiService apiService,
			IPasswordService passwordService)
		{
			this.nvrStorageDeviceService = nvrStorageDeviceService;
			this.nvrStorageVolumeClientWrapper = nvrStorageVolumeClientWrapper;
			this.nvrGatewayConfigurationService = nvrGatewayConfigurationService;
			this.deviceConnectionInfoCache = deviceConnectionInfoCache;
			this.ipv6DeviceStorageService = ipv6DeviceStorageService;
			this.trustedGatewayCertificateCache = trustedGatewayCertificateCache;
			this.apiService = apiService;
			this.passwordService = passwordService;
		}

		/// <summary>
		/// Single-device entry point that uses the stored password rather than a site password;
		/// IPv6 is enabled before the device is created, and a volume is only set up when the NVR
		/// lacks the "disk-management" API, in which case the camera's retention days become the
		/// volume's max age.
		/// </summary>
		public async Task<bool> InstallStorageAsync(Device device,
			Device nvrDevice,
			StreamStorageInfo info,
			IEnumerable<NvrStorageVolumeInfo> storageVolumes,
			CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));
			Parameter.RequiresNotNull(info, nameof(info));
			Parameter.RequiresNotNull(storageVolumes, nameof(storageVolumes));


			await ipv6DeviceStorageService.EnableIpv6AndWaitForDeviceAsync(device, ct);

			if (!await CreateOrUpdateDeviceAsync(info, device.SerialNumber, passwordService.Password, ct))
			{
				Log.Warn($"Failed to create or update NVR device for {device} on {nvrDevice}.");
				return false;
			}


			// This check is not wrapped, so a VapixException from it reaches the caller even
			// though the device was already created or updated.
			if (await apiService.IsApiAvailableAsync(nvrDevice, "disk-management", ct))
			{
				return true;
			}

			if (await SetupVolumeAsync(nvrDevice, storageVolumes, device.SerialNumber, ct, info.RetentionTimeInDays.Value))
			{
				return true;
			}

			Log.Warn($"Failed to create or update volume for {device} on {nvrDevice}.");
			return false;
		}

		/// <summary>
		/// Storage info from the first camera is assumed to name the same NVR for the whole batch,
		/// so the sequence must not be empty or First throws.
		/// </summary>
		protected override async Task<IEnumerable<CameraInstallResult>> InstallStoragePerNvrAsync(IEnumerable<WizardCamera> camerasToBeInstalledOnThisNvr, string sitePassword, CancellationToken ct, int maxAge = 30)
		{

			var nonCameraSpecificNvrInformation = (StreamStorageInfo)camerasToBeInstalledOnThisNvr.First().StorageInformation;
			var nvrDevice = nonCameraSpecificNvrInformation.NvrDevice;

			var nvrConnectionInfo = await this.deviceConnectionInfoCache.GetAsync(nvrDevice);
			// A missing IPv6 address is only logged; installation continues either way.
			if (nvrConnectionInfo.Ipv6Address == null)
			{
				Log.Warn($"IPv6 not enabled on {nonCameraSpecificNvrInformation.NvrDevice}.");
			}

			bool isDiskManagementApiSupported;

			// A VapixException while probing the API fails every camera on this NVR without
			// touching any device.
			try
			{
				isDiskManagementApiSupported = await apiService.IsApiAvailableAsync(nvrDevice, "disk-management", ct);
			}
			catch (VapixException vapixException)
			{
				Log.Warn($"Failed to prepare stream storage on NVR: {nvrDevice}. {vapixException}");
				return CreateFailedInstallResults(camerasToBeInstalledOnThisNvr);
			}

			if (isDiskManagementApiSupported)
			{
				// NVRs with the API skip volumes, the gateway and the tunnel, so maxAge is not
				// used on this path.
				return await PrepareNonTunnelStreamStorageAsync(camerasToBeInstalledOnThisNvr, sitePassword, ct);
			}

			IEnumerable<CameraInstallResult> result;

			// Only NvrException and VapixException are turned into per-camera failures; any other
			// exception propagates.
			try
			{
				result = await InstallCamerasOnNvrAsync(camerasToBeInstalledOnThisNvr, sitePassword, maxAge, nvrDevice, ct);
			}
			catch (NvrException nvrException)
			{
				Log.Warn($"Failed to prepare tunnel storage on NVR: {nvrDevice}. {nvrException}");
				return CreateFailedInstallResults(camerasToBeInstalledOnThisNvr);
			}
			catch (VapixException vapixException)
			{
				Log.Warn($"Failed to prepare tunnel storage on NVR: {nvrDevice}. {vapixException}");
				return CreateFailedInstallResults(camerasToBeInstalledOnThisNvr);
			}
			return result;
		}

		/// <summary>
		/// Returns one result per camera entry, in group order; a failed device adds failure
		/// results and the loop moves on to the next device.
		/// </summary>
		private async Task<IEnumerable<CameraInstallResult>> PrepareNonTunnelStreamStorageAsync(IEnumerable<WizardCamera> cameras,
			string sitePassword, CancellationToken ct)
		{
			var result = new List<CameraInstallResult>();

			// GroupBy keeps groups in first-appearance order, so results follow the order cameras
			// first appear.
			var devicesToBeInstalledOnThisNvr = cameras.GroupBy(camera => camera.SerialNumber)
				.ToList();

			foreach (var deviceCameraList in devicesToBeInstalledOnThisNvr)
			{
				var wizardCamera = deviceCameraList.First();
				// The first camera's storage info is used for the whole group, and every camera in
				// it gets that same info object as its result.
				var info = (StreamStorageInfo)wizardCamera.StorageInformation;

				await this.ipv6DeviceStorageService.EnableIpv6AndWaitForDeviceAsync(wizardCamera.ToDevice(), ct);

				if (!await CreateOrUpdateDeviceAsync(info, wizardCamera.SerialNumber, sitePassword, ct))
				{
					result.AddRange(deviceCameraList.Select(camera => new CameraInstallResult(camera, new FailedStorageInfo("Storage setup failed."))));
					continue;
				}

				// Looked up by serial only after the device step succeeded, so failed devices keep
				// their cached connection info unchanged.
				var connectionInfo = await this.deviceConnectionInfoCache.GetAsync(wizardCamera.SerialNumber);

				// mark as recorded video so webgui can pick up recorded video from nvr
				this.deviceConnectionInfoCache.AddOrUpdate(connectionInfo.With(externalDeviceInfo: new RecordedVideoProviderInfo(info.NvrDevice.SerialNumber)));

				result.AddRange(deviceCameraList.Select(camera => new CameraInstallResult(camera, info)));
			}

			return result;
		}

		private async Task<IEnumerable<CameraInstallResult>> InstallCamerasOnNvrAsync(IEnumerable<WizardCamera> camerasToBeInstalledOnThisNvr,
			string sitePassword,
			int maxAge,
			Device nvrDevice, 
			CancellationToken ct)
		{
			var result = new List<CameraInstallResult>();

			// Grouping ensures each serial's device and volume are set up once even when several
			// cameras share it.
			var devicesToBeInstalledOnThisNvr = camerasToBeInstalledOnThisNvr.GroupBy(camera => camera.SerialNumber).ToList();
			
			Log.Debug("Prepare NVR tunnel storage.");

			// Listed once before the loop; volumes created during the loop are not added to this
			// list, which is fine because each serial is handled only once.
			var storageVolumes = await this.nvrStorageVolumeClientWrapper.ListStorageVolumesAsync(nvrDevice, ct);

			foreach (var deviceCameraList in devicesToBeInstalledOnThisNvr)
			{
				var installResults = await InstallCameraOnNvrAsync(sitePassword, maxAge, nvrDevice, deviceCameraList, storageVolumes, ct);
				result.AddRange(installResults);
			}

			// This query is deferred, so the Contains checks below re-walk the result list for
			// each camera; it is evaluated only when they enumerate it.
			var successfullyInstalledCameras = result.Where(r => !(r.StorageInformation is FailedStorageInfo))
				.Select(r => r.SerialNumber);
			// A serial shared by several camera entries appears once per entry here, not once per
			// device.
			var camerasToBeAddedToDeviceGateway = camerasToBeInstalledOnThisNvr
				.Where(c => successfullyInstalledCameras.Contains(c.SerialNumber))
				.Select(c => c.SerialNumber);

			// Gateway registration covers only cameras whose volume and device steps succeeded. A
			// Failed result here turns every camera on this NVR into a failure, including ones
			// that succeeded individually, and no cached connection is pointed at the tunnel.
			var isGatewayConfigurationFailed = await this.nvrGatewayConfigurationService.AddDevicesAsync(
					nvrDevice, camerasToBeAddedToDeviceGateway, ct) ==
				GatewayConfigurationResult.Failed;

			if (isGatewayConfigurationFailed)
			{
				return CreateFailedInstallResults(camerasToBeInstalledOnThisNvr);
			}

			// Takes one camera per successful device, so each connection-info entry is rewritten
			// once, and only after the gateway accepted the batch.
			foreach (var wizardCamera in devicesToBeInstalledOnThisNvr.Select(d => d.First()).Where(c => successfullyInstalledCameras.Contains(c.SerialNumber)))
			{
				await UpdateConnectionInfoAsync(wizardCamera, nvrDevice, (StreamStorageInfo)wizardCamera.StorageInformation);
			}

			return result;
		}

		/// <summary>
		/// Returns results for every camera in the group: all failed if either the device or the
		/// volume step fails, otherwise all carrying the group's storage info.
		/// </summary>
		private async Task<List<CameraInstallResult>> InstallCameraOnNvrAsync(string sitePassword, int maxAge,
			Device nvrDevice, IEnumerable<WizardCamera> deviceCameraList,
			IEnumerable<NvrStorageVolumeInfo> storageVolumes,
			CancellationToken ct)
		{
			var wizardCamera = deviceCameraList.First();
			var cameraSerial = wizardCamera.SerialNumber;
			var info = (StreamStorageInfo)wizardCamera.StorageInformation;

			await this.ipv6DeviceStorageService.EnableIpv6AndWaitForDeviceAsync(wizardCamera.ToDevice(), ct);

			if (!await CreateOrUpdateDeviceAsync(info, wizardCamera.SerialNumber, sitePassword, ct))
			{
				return GetFailedStorageInfo(deviceCameraList);
			}

			// The camera's retention time in days is used; maxAge (default 30) applies when it has none.
			if (!await SetupVolumeAsync(nvrDevice, storageVolumes, cameraSerial, ct, info.RetentionTimeInDays ?? maxAge))
			{
				return GetFailedStorageInfo(deviceCameraList);
			}

			// The caller updates the connection info once the gateway has also taken the device.
			var result = deviceCameraList.Select(camera => new CameraInstallResult(camera, info))
				.ToList();
			return result;
		}

		/// <summary>
		/// Uses the same failure message as the non-tunnel path, so callers see one failure wording
		/// for both routes.
		/// </summary>
		private static List<CameraInstallResult> GetFailedStorageInfo(IEnumerable<WizardCamera> deviceCameraList)
		{
			return deviceCameraList.Select(camera => new CameraInstallResult(camera, new FailedStorageInfo("Storage setup failed.")))
				.ToList();
		}

		/// <summary>
		/// Replaces the external device info with a TunnelInfo naming the NVR, ports 8080 and 8443
		/// as given, and the cached gateway certificate's thumbprint.
		/// </summary>
		private async Task UpdateConnectionInfoAsync(WizardCamera wizardCamera, Device nvrDevice, IStorageInformationWithNvrDevice info)
		{
			var connectionInfo = await this.deviceConnectionInfoCache.GetAsync(wizardCamera.SerialNumber);
			// The TryGetCertificate result is ignored; when no certificate object comes back, the
			// null-conditional below passes a null thumbprint.
			this.trustedGatewayCertificateCache.TryGetCertificate(nvrDevice.SerialNumber, out var gatewayCertificate);
			this.deviceConnectionInfoCache.AddOrUpdate(connectionInfo.With(externalDeviceInfo: new TunnelInfo(info.NvrDevice.SerialNumber, 8080, 8443, gatewayCertificate?.Thumbprint)));
		}

		private async Task<bool> SetupVolumeAsync(Device nvrDevice, IEnumerable<NvrStorageVolumeInfo> storageVolumes, string cameraSerial, CancellationToken ct, int maxAge = 30)
		{
			// A volume belongs to a camera when its MacAddress equals the camera serial by ordinal
			// string comparison; if several match, only the first is updated.
			var existingStorageVolume = storageVolumes.FirstOrDefault(v => v.MacAddress == cameraSerial);

			if (existingStorageVolume != null)
			{
				// An existing volume is updated with the new max age rather than recreated, so
				// repeated installs do not add volumes.
				return await UpdateVolumeAsync(nvrDevice, existingStorageVolume, ct, maxAge);
			}

			var createStorageVolumeResult = await CreateVolumeAsync(nvrDevice, cameraSerial, ct, maxAge);

			return createStorageVolumeResult.Success;
		}

		/// <summary>
		/// ShouldBeUpdated picks between UpdateAsync and CreateAsync; both receive the NVR from the
		/// info, the camera serial and the given password.
		/// </summary>
		private async Task<bool> CreateOrUpdateDeviceAsync(StreamStorageInfo info, string serialNumber, string sitePassword, CancellationToken ct)
		{
			return info.ShouldBeUpdated
				? await nvrStorageDeviceService.UpdateAsync(info.NvrDevice, serialNumber, sitePassword, ct)
				: await nvrStorageDeviceService.CreateAsync(info.NvrDevice, serialNumber, sitePassword, ct);
		}

		/// <summary>
		/// Returns the whole result so callers can read Success; a failure is logged here, not
		/// thrown.
		/// </summary>
		private async Task<CreateStorageVolumeResult> CreateVolumeAsync(Device nvrDevice, string cameraSerial, CancellationToken ct, int maxAge = 30)
		{
			// FormattableString.Invariant formats the integer max age the same way under any
			// culture.
			Log.Info(FormattableString.Invariant($"Creating volume for {cameraSerial} on {nvrDevice} with max age {maxAge}"));

			var createStorageVolumeResult = await this.nvrStorageVolumeClientWrapper
				.CreateStorageVolumeAsync(nvrDevice, cameraSerial, maxAge, ct);
			if (!createStorageVolumeResult.Success)
			{
				Log.Warn($"Failed to create volume on {nvrDevice} for {cameraSerial}.");
			}

			return createStorageVolumeResult;
		}

		/// <summary>
		/// Addresses the volume by its StorageId, not by serial, and reports only a success flag
		/// after logging a failure.
		/// </summary>
		private async Task<bool> UpdateVolumeAsync(Device nvrDevice,
			NvrStorageVolumeInfo existingStorageVolume,
			CancellationToken ct,
			int maxAge = 30)
		{
			Log.Info(FormattableString.Invariant($"Updating volume {existingStorageVolume.StorageId} with max age {maxAge}"));

			var updateSuccess = await this.nvrStorageVolumeClientWrapper
				.UpdateStorageVolumeAsync(nvrDevice, existingStorageVolume.StorageId, maxAge, ct);

			if (!updateSuccess)
			{
				Log.Warn($"Failed to update volume on {nvrDevice} for {existingStorageVolume.StorageId}.");
			}

			return updateSuccess;
		}
	}
}
