/*
 * Installs, removes and updates stream storage that records a camera onto a recorder device.
 * Installation points the camera's recorded video provider at the recorder and creates storage
 * from the recorder's cached volumes. It then sets up the recorder's stream profiles and action
 * rules, updates the quota when the recorder lacks the disk-management API, and points the
 * camera's NTP at the recorder. A failed install restores the previous provider and shows an error
 * dialog. Uninstall undoes these steps in order, and retention updates go through recording groups
 * or the storage volume depending on the recorder's API.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Events;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation;
using CameraCompanion.Devices.Storage.Nvr;
using CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage;
using CameraCompanion.Devices.TimeSettings;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Recordings.RecordingGroups;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume;
using ByteSizeLib;

namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
  internal class StreamStorageService : IStreamStorageService
  {
    private readonly INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper;
    private readonly IDeviceFactory deviceFactory;
    private readonly INvrStreamStorageInstallationService nvrStreamStorageInstallationService;
    private readonly INvrVolumesCache nvrVolumesCache;
    private readonly IStreamStorageFactory streamStorageFactory; 
    private readonly INtpSettingsService ntpSettingsService;
    private readonly IProductTypeService productTypeService;
    private readonly IApiService apiService;
    private readonly INvrStorageService nvrStorageService;
    private readonly IRecordingGroupService recordingGroupService;
    private readonly ICameraService cameraService;
    private readonly IConfigurationErrorHandler configurationErrorHandler;
    private readonly IRecordedVideoProviderService recordedVideoProviderService;
    private readonly INvrEventConfigurationService nvrEventConfigurationService;
    private readonly INvrQuotaService nvrQuotaService;
    private readonly IActionRuleService actionRuleService;
    private readonly IStreamProfilesConfigurationService streamProfilesConfigurationService;
    private readonly IDeviceInfoCache deviceInfoCache;
    private readonly IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation;
    private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

    public StreamStorageService(INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper,
      ICameraService cameraService,
      IConfigurationErrorHandler configurationErrorHandler,
      IRecordedVideoProviderService recordedVideoProviderService,
      IActionRuleService actionRuleService,
      IStreamProfilesConfigurationService streamProfilesConfigurationService,
      INvrEventConfigurationService nvrEventConfigurationService,
      INvrQuotaService nvrQuotaService,
      IDeviceFactory deviceFactory,
      INvrStreamStorageInstallationService nvrStreamStorageInstallationService,
      INvrVolumesCache nvrVolumesCache,
      IStreamStorageFactory streamStorageFactory,
      INtpSettingsService ntpSettingsService,
      IProductTypeService productTypeService,
      IApiService apiService,
      INvrStorageService nvrStorageService,
      IRecordingGroupService recordingGroupService,
      IDeviceInfoCache deviceInfoCache,
      IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation,
      IDeviceConnectionInfoCache deviceConnectionInfoCache)
    {
      this.nvrStorageVolumeClientWrapper = nvrStorageVolumeClientWrapper;
      this.deviceFactory = deviceFactory;
      this.nvrStreamStorageInstallationService = nvrStreamStorageInstallationService;
      this.nvrVolumesCache = nvrVolumesCache;
      this.streamStorageFactory = streamStorageFactory;
      this.ntpSettingsService = ntpSettingsService;
      this.productTypeService = productTypeService;
      this.apiService = apiService;
      this.nvrStorageService = nvrStorageService;
      this.recordingGroupService = recordingGroupService;
      this.cameraService = cameraService;
      this.configurationErrorHandler = configurationErrorHandler;
      this.recordedVideoProviderService = recordedVideoProviderService;
      this.nvrEventConfigurationService = nvrEventConfigurationService;
      this.nvrQuotaService = nvrQuotaService;
      this.actionRuleService = actionRuleService;
      this.streamProfilesConfigurationService = streamProfilesConfigurationService;
      this.deviceInfoCache = deviceInfoCache;
      this.streamProfileActionRuleInstallation = streamProfileActionRuleInstallation;
      this.deviceConnectionInfoCache = deviceConnectionInfoCache;
    }

    /// <summary>
    /// The current provider is captured before InstallAsync overwrites it, so a false result can
    /// put it back.
    /// </summary>
    public async Task InstallStorageAsync(InstallCamera installCamera, SelectableNvr selectableNvr, int? retentionTimeInDays, CancellationToken ct)
    {
      Parameter.RequiresNotNull(installCamera);
      Parameter.RequiresNotNull(selectableNvr);

      var currentProvider = recordedVideoProviderService.Get(installCamera.SerialNumber);
      if (!await InstallAsync(installCamera, selectableNvr, retentionTimeInDays, ct))
      {
        recordedVideoProviderService.AddOrUpdate(installCamera.SerialNumber, currentProvider);
        configurationErrorHandler.ShowErrorDialog(installCamera.ToDevice());
      }
    }

    public async Task UninstallAsync(Camera camera, string nvrSerial, CancellationToken ct)
    {
      Parameter.RequiresNotNull(camera);
      Parameter.RequiresNotNullOrWhiteSpace(nvrSerial);
      Log.Info($"Uninstalling stream storage for {camera}.");
      var nvrDevice = deviceFactory.Create(nvrSerial);

      // Steps run in sequence; only non-contact Vapix failures in the two TryRemove steps are
      // logged and skipped, and any other exception stops the remaining steps.
      await nvrEventConfigurationService.DisableEventsAsync(nvrDevice, camera.SerialNumber, ct);
      await TryRemoveActionRulesAsync(nvrDevice, camera.SerialNumber, ct);
      await TryRemoveStreamProfilesAsync(nvrDevice, camera, ct);
      await nvrStorageService.DeleteStorageDeviceAsync(deviceFactory.Create(nvrSerial), camera.SerialNumber, ct);
      var product = await productTypeService.GetAsync(camera.SerialNumber);
      // Passes null as the NTP address, whereas InstallAsync passes the recorder's IPv6 address.
      await ntpSettingsService.SetNtpServerAsync(new NtpParameter(camera.Device, product, null), ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Device, recorder serial and storage id are required, while retentionTimeInDays may be null.
    /// </summary>
    public async Task UpdateRetentionTimeAsync(Device device, string nvrSerial, string storageId, int? retentionTimeInDays, CancellationToken ct)
    {
      Parameter.RequiresNotNull(device);
      Parameter.RequiresNotNull(nvrSerial);
      Parameter.RequiresNotNull(storageId);
      Log.Info($"Updating volume {storageId} with retention time {retentionTimeInDays}");
      
      var nvrDevice = deviceFactory.Create(nvrSerial);

      // With the recording-group API, retention is applied per camera of the device through
      // recording groups, and storageId appears only in the log.
      if (await apiService.IsApiAvailableAsync(nvrDevice, "recording-group", ct).ConfigureAwait(false))
      {
        var cameras = cameraService.GetCamerasForDevice(device);
        foreach (var camera in cameras)
        {
          // Each camera's device info decides whether its recording groups are built for multiple
          // ports or multiple views.
          var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.Device);
          await recordingGroupService.AddOrUpdateRecordingGroupsAsync(nvrDevice, camera, retentionTimeInDays, 
            deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice, ct);
        }
      }
      else
      {
        // A null retention becomes 7000 days for the volume update, and a false result is only
        // logged, not thrown.
        var isUpdated = await nvrStorageVolumeClientWrapper.UpdateStorageVolumeAsync(nvrDevice, storageId, retentionTimeInDays ?? 7000, ct);
        if (!isUpdated)
        {
          Log.Warn($"Failed to update volume on {nvrDevice} for {storageId}.");
        }
      }
    }

    /// <summary>
    /// Returns false instead of throwing for non-fatal exceptions and for a failed quota update, so
    /// the caller can roll back the provider; steps that finished before the failure are not undone
    /// here.
    /// </summary>
    private async Task<bool> InstallAsync(InstallCamera installCamera, SelectableNvr selectableNvr, int? retentionTimeInDays,
      CancellationToken ct)
    {
      try
      {
        Log.Info($"Installing stream storage for {installCamera} on {selectableNvr.NvrDevice.SerialNumber}.");
        var nvrDevice = selectableNvr.NvrDevice;
        // The provider is switched before any recorder call, and InstallStorageAsync restores it
        // if this method returns false.
        recordedVideoProviderService.AddOrUpdate(installCamera.SerialNumber, nvrDevice.SerialNumber);
        // The recorder's cached volumes go to the installation service together with storage info
        // built from the recorder, its name, the camera serial and the retention time.
        var volumes = await nvrVolumesCache.GetAsync(nvrDevice.SerialNumber);
        var streamStorageInfo = streamStorageFactory.Create(selectableNvr, selectableNvr.Name, installCamera.SerialNumber, retentionTimeInDays);
        await nvrStreamStorageInstallationService.InstallStorageAsync(installCamera.ToDevice(), nvrDevice, streamStorageInfo, volumes, ct);
        Log.Info($"Configuring stream storage for {installCamera.SerialNumber} using {nvrDevice}.");

        // Starts one recorder setup call for each camera in cameraService whose serial matches,
        // each call passing installCamera and the same storage info, and waits for all of them.
        await Task.WhenAll(cameraService.Cameras
            .Where(c => c.SerialNumber == installCamera.SerialNumber)
            .ToList()
            .Select(c => streamProfileActionRuleInstallation.SetupStreamStorageOnRecorderAsync(installCamera, streamStorageInfo, ct)));

        // The quota is updated only when the recorder lacks the disk-management API, and a failed
        // update ends the install with false before NTP is configured.
        if (!await apiService.IsApiAvailableAsync(deviceFactory.Create(selectableNvr.NvrDevice.SerialNumber),
          "disk-management", ct))
        {
          if (!await nvrQuotaService.UpdateQuotaAsync(selectableNvr.NvrDevice, ct))
          {
            Log.Warn($"Failed to update storage quota for {installCamera.SerialNumber} on {selectableNvr.NvrDevice.SerialNumber}.");
            return false;
          }
        }

        // The camera's NTP server is set to the recorder's IPv6 address from the connection info
        // cache.
        var ipv6Address = await GetIpv6AddressAsync(selectableNvr.NvrDevice).ConfigureAwait(false);
        await ntpSettingsService.SetNtpServerAsync(new NtpParameter(installCamera.ToDevice(), ProductType.Camera, ipv6Address),
          ct);
        return true;
      }
      catch (Exception ex) when (ex.IsNotFatal())
      {
        // Exceptions that IsNotFatal rejects are not caught here, so they reach
        // InstallStorageAsync without the provider being restored.
        Log.Warn($"Failed to configure storage for {installCamera.SerialNumber} on {selectableNvr.NvrDevice.SerialNumber}. {ex}.");
        return false;
      }
    }

    /// <summary>
    /// Vapix failures are logged and swallowed, but NoContactException and non-Vapix exceptions
    /// still reach UninstallAsync and stop it.
    /// </summary>
    private async Task TryRemoveActionRulesAsync(Device device, string forDevice, CancellationToken ct)
    {
      try
      {
        await actionRuleService.RemoveAllAccActionRulesOnDeviceAsync(device, forDevice, ct);
      }
      catch (VapixException ex) when (!(ex is NoContactException))
      {
        Log.Warn($"Failed to remove action rules for {device}. {ex}");
      }
    }

    /// <summary>
    /// Uses the same error rule as TryRemoveActionRulesAsync, applied to removing the camera's
    /// stream profiles from the recorder.
    /// </summary>
    private async Task TryRemoveStreamProfilesAsync(Device onDevice, Camera camera, CancellationToken ct)
    {
      try
      {
        await streamProfilesConfigurationService.RemoveStreamProfilesAsync(onDevice, camera, ct);
      }
      catch (VapixException ex) when (!(ex is NoContactException))
      {
        Log.Warn($"Failed to remove stream profiles on {onDevice} for {camera}. {ex}");
      }
    }
    
    /// <summary>
    /// A null device yields a null address without querying the connection info cache.
    /// </summary>
    private async Task<string> GetIpv6AddressAsync(Device device)
    {
      if (device == null)
      {
        return null;
      }

      return (await deviceConnectionInfoCache.GetAsync(device).ConfigureAwait(false)).Ipv6Address;
    }
  }
}
