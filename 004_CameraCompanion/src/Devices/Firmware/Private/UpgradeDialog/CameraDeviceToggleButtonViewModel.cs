/*
 * Builds the upgrade-dialog toggle button for a camera device and keeps its state in step with the
 * configuration status of every camera on that device. The constructor builds the display name and
 * count text from the device's cameras and starts loading snapshots. OnLoadedAsync sets a first
 * state from whether the device is configurable, stores the camera ids and subscribes to each
 * camera's status changes. Every notification re-reads all cameras' current statuses through
 * cameraIds, so OnLoadedAsync must run before any notification arrives. OnUnloaded disposes those
 * subscriptions.
 */
namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reactive;
  using System.Reactive.Disposables;
  using System.Reactive.Linq;
  using System.Threading.Tasks;
  using Cameras;
  using Cameras.CameraSnapshot;
  using Cameras.ErrorStatus;
  using Cameras.Status;
  using Configuration.ConfigurationTasks;
  using Properties;
  using ProductInfo;
  using Axis.Core.Logging;

  internal class CameraDeviceToggleButtonViewModel : DeviceToggleButtonViewModel, ICameraDeviceToggleButtonViewModel
  {
    private readonly ICameraService cameraService;
    private readonly IConfigurationStatusService configurationStatusService;
    /// <summary>
    /// Kept as a lazy Select, so it is enumerated again on every status notification.
    /// </summary>
    private IEnumerable<CameraId> cameraIds;
    /// <summary>
    /// Starts as an empty list, so OnUnloaded before any load disposes nothing.
    /// </summary>
    private IReadOnlyList<IDisposable> deviceConfigurationStatusSubjects = new List<IDisposable>();

    public CameraDeviceToggleButtonViewModel(
      DeviceModelInfo deviceModelInfo,
      ICameraService cameraService,
      IConfigurationStatusService configurationStatusService,
      Func<CameraId, ICameraSnapshotViewModel> cameraSnapshotViewModelProvider)
      : base(deviceModelInfo, cameraSnapshotViewModelProvider)
    {
      this.cameraService = cameraService;
      this.configurationStatusService = configurationStatusService;

      var cameras = cameraService.GetCamerasForDevice(this.Device).ToList();
      this.Name = string.Join(", ", GetCameraNames(this.Device, cameras));
      // The first camera is implied and only the rest are counted: three cameras give "+2", and a
      // single camera gives an empty string.
      this.CameraCountText = cameras.Count > 1 ? StringFormatExtensions.FormatUI("+{0}", cameras.Count - 1) : string.Empty;

      LoadSnapshotsAsync(cameraService.GetCamerasForDevice(this.Device)).FailOnFaulted();
    }

    public string CameraCountText { get; }

    /// <summary>
    /// Null when SnapshotViewModels is null or empty; otherwise it is the first snapshot.
    /// </summary>
    public ICameraSnapshotViewModel CameraSnapshotViewModel => (SnapshotViewModels ?? Enumerable.Empty<ICameraSnapshotViewModel>()).FirstOrDefault();

    public override async Task OnLoadedAsync()
    {
      await base.OnLoadedAsync();

      Log.Info($"Collecting snapshots and state for {this.Device}.");

      // First state, shown until the first status notification arrives.
      this.DeviceState = this.configurationStatusService.IsDeviceConfigurable(this.Device)
        ? DeviceState.Ready : DeviceState.Inaccessible;
      this.ToolTip = string.Empty;

      this.cameraIds =
        this.cameraService.GetCamerasForDevice(this.Device).Select(c => c.Id);

      this.deviceConfigurationStatusSubjects = this.cameraIds
        .Select(CreateConfigurationStatusSubscriber)
        .ToList();
    }

    public override void OnUnloaded()
    {
      base.OnUnloaded();
      foreach(var statusSubject in this.deviceConfigurationStatusSubjects)
      {
        statusSubject.Dispose();
      }
    }

    private void ConfigurationStatusChangedHandler(CameraConfigurationStatusNotification notification)
    {
      // The priority is Loading, then error, then Ready: with camera A loading and camera B in
      // error the device shows Busy. A StorageError alone does not make a camera count as failing.
      var statuses = this.cameraIds.Select(id => this.configurationStatusService.TryGetCurrentStatus(id)).ToList();
      var anyLoading = statuses.Any(cs => cs.Status == ConfigurationStatus.Loading);
      var anyError = statuses.Any(cs => cs.HasError && !(cs.Error is StorageError));

      if(anyLoading)
      {
        this.ConnectionInformationText = string.Empty;
        this.DeviceState = DeviceState.Busy;
      }
      else if(anyError)
      {
        // The message comes from the first camera, in id order, that has a non-storage error.
        this.ConnectionInformationText = statuses.First(cs => cs.HasError && !(cs.Error is StorageError)).StatusMessage;
        this.DeviceState = DeviceState.Inaccessible;
      }
      else
      {
        this.ConnectionInformationText = string.Empty;
        this.DeviceState = DeviceState.Ready;
      }

      Log.Info($"DeviceState updated to {this.DeviceState} for {this.Device}. {notification}.");
    }

    private IDisposable CreateConfigurationStatusSubscriber(CameraId cameraId)
    {
      return this.configurationStatusService.ConfigurationStatusChanged(cameraId)
        .Subscribe(this.ConfigurationStatusChangedHandler);
    }
  }
}
