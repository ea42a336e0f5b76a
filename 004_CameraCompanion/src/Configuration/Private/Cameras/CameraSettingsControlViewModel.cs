using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Common.UI.Scheduling.UI.Scheduling;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Private.Cameras.Private;
using CameraCompanion.Configuration.Private.Cameras.Private.AddCameras;
using CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.Firmware.Private;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Continuous.DetailsPane;
using CameraCompanion.Recordings.MotionDetection.DetailsPane;
using Common.Help;

namespace CameraCompanion.Configuration.Private.Cameras
{
    /// <summary>
    /// The camera list page of the configuration: one configuration view model per camera of the
    /// site, kept in the order of the camera service; the selected camera is published through
    /// ICameraSelectionService.
    /// </summary>
    [SingleInstance]
    internal class CameraSettingsControlViewModel : ViewModelBase, ICameraSettingsControlViewModel
    {
        private readonly ICameraService cameraService;
        private readonly Func<Camera, ICameraConfigurationViewModel> cameraConfigurationViewModelProvider;
        private readonly ICameraSelectionService cameraSelectionService;
        private readonly ICacheRefreshService cacheRefreshService;
        private readonly IViewService viewService;
        private readonly Func<RemovableCamera, IRemoveCameraDialogViewModel> removeCameraDialogViewModelProvider;
        private readonly Func<IAddCamerasDialogViewModel> addCamerasDialogViewModelProvider;

        public CameraSettingsControlViewModel(
            ICameraService cameraService,
            ICameraCollectionChangeNotifier cameraCollectionChangeNotifier,
            Func<Camera, ICameraConfigurationViewModel> cameraConfigurationViewModelProvider,
            ICameraSelectionService cameraSelectionService,
            ICacheRefreshService cacheRefreshService,
            IViewService viewService,
            Func<RemovableCamera, IRemoveCameraDialogViewModel> removeCameraDialogViewModelProvider,
            Func<IAddCamerasDialogViewModel> addCamerasDialogViewModelProvider,
            ISchedulerProvider schedulerProvider,
            IOpenFirmwareDialogCommand openFirmwareDialogCommand,
            FirmwareUpgradeCountViewModel firmwareUpgradeCountViewModel,
            IContinuousSettingsControlViewModel continuousSettingsControlViewModel,
            IMotionSettingsControlViewModel motionSettingsControlViewModel)
        {
            this.cameraService = cameraService;
            this.cameraConfigurationViewModelProvider = cameraConfigurationViewModelProvider;
            this.cameraSelectionService = cameraSelectionService;
            this.cacheRefreshService = cacheRefreshService;
            this.viewService = viewService;
            this.removeCameraDialogViewModelProvider = removeCameraDialogViewModelProvider;
            this.addCamerasDialogViewModelProvider = addCamerasDialogViewModelProvider;
            ContinuousSettingsControlViewModel = continuousSettingsControlViewModel;
            MotionSettingsControlViewModel = motionSettingsControlViewModel;

            Cameras = new ObservableCollection<ICameraConfigurationViewModel>(cameraService.Cameras.Select(cameraConfigurationViewModelProvider));
            DetailsHeight = new GridLength(1, GridUnitType.Star);
            RemoveCameraCommand = new RelayCommand(RemoveSelectedCamera, () => SelectedCamera != null);
            RefreshCamerasCommand = new RelayCommandAsync(RefreshCamerasAsync);
            AddCamerasCommand = new RelayCommand(AddCameras);
            // The firmware upgrade of all the site's devices, with the count of available upgrades.
            OpenFirmwareDialogCommand = openFirmwareDialogCommand;
            FirmwareUpgradeCountViewModel = firmwareUpgradeCountViewModel;

            // The list is bound to the view, so changes are applied on the UI scheduler.
            cameraCollectionChangeNotifier.CameraCollectionChanges
                .ObserveOn(schedulerProvider.GetScheduler())
                .Subscribe(OnCameraCollectionChanged);
        }

        public string Title => Resources.CameraSettingsControlViewModel_Title;

        public string ToolTip => Resources.CameraSettingsControlViewModel_ToolTip;

        public HelpId HelpId => HelpId.CameraSettings;

        public string TrackName => "Camera settings";

        public ObservableCollection<ICameraConfigurationViewModel> Cameras { get; }

        public ICameraConfigurationViewModel SelectedCamera
        {
            get => Get<ICameraConfigurationViewModel>();
            set
            {
                Set(value);
                if (value != null)
                {
                    cameraSelectionService.SelectCamera(value.Camera.Id);
                }
            }
        }

        public ICommand RemoveCameraCommand { get; }

        public ICommand RefreshCamerasCommand { get; }

        public ICommand AddCamerasCommand { get; }

        public string AddToolTip => Resources.CameraSettings_AddMoreCameras;

        public IOpenFirmwareDialogCommand OpenFirmwareDialogCommand { get; }

        public FirmwareUpgradeCountViewModel FirmwareUpgradeCountViewModel { get; }

        public bool ItemDropped
        {
            get => Get<bool>();
            set
            {
                Set(value);
                if (value)
                {
                    // A drop reorders the list in the view; the camera service takes the new order.
                    cameraService.ReorderCamerasAsync(Cameras.Select(c => c.Camera).ToList()).FailOnFaulted();
                    // The view's drop flag is only ever set to true: cleared here so the next drop
                    // is reported too.
                    Set(false);
                }
            }
        }

        public Visibility SelectionVisibility => Cameras.Any() ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The details pane under the list: the selected camera's continuous and motion recording
        /// settings, each with the command that opens its settings dialog.
        /// </summary>
        public IContinuousSettingsControlViewModel ContinuousSettingsControlViewModel { get; }

        public IMotionSettingsControlViewModel MotionSettingsControlViewModel { get; }

        public GridLength DetailsHeight
        {
            get => Get<GridLength>();
            set => Set(value);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Keeps the selection of the camera selection service, or else selects the first camera.
            SelectedCamera = Cameras.FirstOrDefault(c => c.Camera.Id == cameraSelectionService.SelectedCamera) ?? Cameras.FirstOrDefault();
        }

        private void OnCameraCollectionChanged(CameraCollectionChangeNotification notification)
        {
            switch (notification.Action)
            {
                case CameraCollectionChangeAction.Added:
                    foreach (var camera in notification.Cameras.Where(camera => Cameras.All(c => c.Camera.Id != camera.Id)))
                    {
                        Cameras.Add(cameraConfigurationViewModelProvider(camera));
                    }

                    break;
                case CameraCollectionChangeAction.Removed:
                    foreach (var removed in Cameras.Where(c => notification.Cameras.Any(camera => camera.Id == c.Camera.Id)).ToList())
                    {
                        Cameras.Remove(removed);
                    }

                    if (SelectedCamera == null || !Cameras.Contains(SelectedCamera))
                    {
                        SelectedCamera = Cameras.FirstOrDefault();
                    }

                    break;
                case CameraCollectionChangeAction.Updated:
                    foreach (var camera in notification.Cameras)
                    {
                        Cameras.FirstOrDefault(c => c.Camera.Id == camera.Id)?.UpdateCamera(camera);
                    }

                    break;
                case CameraCollectionChangeAction.Reordered:
                    var order = cameraService.Cameras.Select(camera => camera.Id).ToList();
                    var ordered = Cameras.OrderBy(c => order.IndexOf(c.Camera.Id)).ToList();
                    for (var i = 0; i < ordered.Count; i++)
                    {
                        Cameras.Move(Cameras.IndexOf(ordered[i]), i);
                    }

                    break;
            }

            OnPropertyChanged(nameof(SelectionVisibility));
        }

        private void RemoveSelectedCamera()
        {
            Log.Info("ControlEvent - Remove camera {0}", SelectedCamera.Camera);
            // The dialog gets a snapshot of the selected camera and removes it on OK.
            viewService.ShowDialog<RemoveCameraDialog>(this, removeCameraDialogViewModelProvider(Private.Convert.To(SelectedCamera)));
        }

        private Task RefreshCamerasAsync()
        {
            Log.Info("ControlEvent - Refresh cameras");
            return Task.WhenAll(Cameras.Select(c => cacheRefreshService.RefreshCachesAsync(c.Camera)));
        }

        private void AddCameras()
        {
            Log.Info("ControlEvent - Add cameras");
            viewService.ShowDialog<AddCamerasDialog>(this, addCamerasDialogViewModelProvider());
        }
    }
}
