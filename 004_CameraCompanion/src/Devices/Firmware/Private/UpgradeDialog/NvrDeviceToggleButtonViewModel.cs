/*
 * Builds the upgrade-dialog toggle button for an NVR, named by its serial number. On load it
 * subscribes to the NVR's status changes and applies the current status at once. It then gathers
 * the cameras of the devices related to the NVR by serial number, starts loading their snapshots
 * and fills in the connected-camera text. The status service is created for this instance alone
 * and is disposed on unload.
 */
namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  using Cameras;
  using Cameras.CameraSnapshot;
  using Properties;
  using ProductInfo;
  using Axis.Core.Logging;
  using Storage.NetworkStorage.Nvr;
  using Status;

  internal class NvrDeviceToggleButtonViewModel : DeviceToggleButtonViewModel, INvrDeviceToggleButtonViewModel
  {
    private readonly ICameraService cameraService;
    private readonly INvrRelatedDevicesCacheService nvrRelatedDevicesService;
    private readonly INvrStatusService nvrStatusService;
    private IEnumerable<Camera> connectedCameras;

    public NvrDeviceToggleButtonViewModel(
      DeviceModelInfo deviceModelInfo,
      ICameraService cameraService,
      INvrRelatedDevicesCacheService nvrRelatedDevicesService,
      Func<CameraId, ICameraSnapshotViewModel> cameraSnapshotViewModelProvider,
      Func<Device, INvrStatusService> nvrStatusServiceProvider)
      : base(deviceModelInfo, cameraSnapshotViewModelProvider)
    {
      this.cameraService = cameraService;
      this.nvrRelatedDevicesService = nvrRelatedDevicesService;
      // Each view model gets its own status service for its device; OnUnloaded disposes it.
      this.nvrStatusService = nvrStatusServiceProvider(deviceModelInfo.Device);

      this.Name = deviceModelInfo.Device.SerialNumber;
    }

    public string ConnectedCamerasText
    {
      get { return this.Get<string>(nameof(this.ConnectedCamerasText)); }
      private set { this.Set(value, nameof(this.ConnectedCamerasText)); }
    }

    public override async Task OnLoadedAsync()
    {
      await base.OnLoadedAsync();

      (await this.nvrStatusService.RegisterStatusChangedAsync()).Subscribe(this.NvrStatusUpdatedHandler);

      // Applies the present status so the state is correct before the first change is pushed.
      this.NvrStatusUpdatedHandler(this.nvrStatusService.GetCurrentStatus());

      Log.Info($"Collecting information and taking snapshots for NVR {this.Device}.");

      this.connectedCameras = await this.GetConnectedCamerasAsync();
      // The load is started but not awaited yet, so the count text is set while snapshots may
      // still be arriving; the load is then awaited so its failures surface here.
      var currentLoad = this.LoadSnapshotsAsync(this.connectedCameras);
      this.ConnectedCamerasText = Resources.FirmwareUpgradeNvr_Connected_cameras.FormatUI(this.SnapshotViewModels.Count);
      await currentLoad;
    }

    public override void OnUnloaded()
    {
      base.OnUnloaded();
      this.nvrStatusService.Dispose();
    }

    private void NvrStatusUpdatedHandler(StatusNotification statusNotification)
    {
      // Only Ready or Inaccessible is used here; an NVR never shows Busy.
      this.DeviceState = statusNotification.IsConfigurable ? DeviceState.Ready : DeviceState.Inaccessible;

      Log.Info($"DeviceState updated to {this.DeviceState} for NVR {this.Device}.");
    }

    private async Task<IEnumerable<Camera>> GetConnectedCamerasAsync()
    {
      var affectedDevices = await this.nvrRelatedDevicesService.GetAffectedDevicesAsync(this.Device.SerialNumber);
      // A null result from the related-devices service stays null through ?. and becomes an empty
      // list below.
      var closeCameras = affectedDevices?.SelectMany(device => this.cameraService.GetCamerasForDevice(device));

      return closeCameras ?? new List<Camera>();
    }
  }
}
