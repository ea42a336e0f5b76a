namespace CameraCompanion.LiveView.Private
{
    using System;
    using System.Collections.Specialized;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using ApplicationWindow.Workspace;

    using Audio.Private;

    using Axis.Core.DependencyInjection;
    using Axis.UI.Mvvm;

    using Cameras;

    using CustomActions;

    using DoorStation.Private;

    using FullScreen;
    using FullScreen.Private;

    using global::Common.Help;

    using Media.Snapshot;
    using Media.StreamProfiles;
    using Media.Video;
    using Media.ViewModes;

    using MechanicalPtz;

    using Thumbnails;
    using Thumbnails.Private;

    /// <summary>
    /// The live view workspace: the thumbnail strip of the site's cameras and, above it, the large
    /// video of the selected camera, rebuilt whenever the selection changes. The joystick, the PTZ
    /// presets and the custom actions follow the selected camera.
    /// </summary>
    [SingleInstance]
    internal class LiveViewControlViewModel : ViewModelBase, IWorkspace, IHelpSource
    {
        private readonly ISelectedLiveCameraService selectedLiveCameraService;
        private readonly Func<VideoControlViewModelParameters, IMainVideoControlViewModel> videoControlProvider;
        private readonly IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder;
        private readonly ILiveViewVolumeSetting liveViewVolumeSetting;
        private readonly ILiveViewMuteSetting liveViewMuteSetting;
        private readonly IVideoStretchSetting videoStretchSetting;
        private readonly ISnapshotFileNamer snapshotFileNamer;
        private readonly IViewService viewService;
        private readonly Func<FullScreenWindowViewModel> fullScreenWindowProvider;
        private readonly ILiveCamerasService liveCamerasService;
        private readonly Func<Camera, ICustomActionMenuItemViewModel> customActionMenuItemViewModelProvider;
        private readonly Joystick.ICameraJoystickService cameraJoystickService;
        private bool startInFullScreen;

        public LiveViewControlViewModel(
            LiveThumbnailsControlViewModel liveThumbnailsControlViewModel,
            ISelectedLiveCameraService selectedLiveCameraService,
            Func<VideoControlViewModelParameters, IMainVideoControlViewModel> videoControlProvider,
            IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder,
            ILiveViewVolumeSetting liveViewVolumeSetting,
            ILiveViewMuteSetting liveViewMuteSetting,
            IVideoStretchSetting videoStretchSetting,
            ISnapshotFileNamer snapshotFileNamer,
            IViewService viewService,
            Func<FullScreenWindowViewModel> fullScreenWindowProvider,
            ILiveCamerasService liveCamerasService,
            ISplitViewOpenedNotifier splitViewOpenedNotifier,
            LiveViewOpenDoorButtonViewModel openDoorButtonViewModel,
            Func<Action<int>, ILiveViewVolumeIndicatorViewModel> volumeIndicatorProvider,
            ApplicationStartup.AutoStart.IStartInFullScreenSetting startInFullScreenSetting,
            LogIn.ILogOutService logOutService,
            TwoWayAudio.TalkButtonViewModel talkButtonViewModel,
            IPtzPresetsControlViewModel ptzPresetsControlViewModel,
            Func<Camera, ICustomActionMenuItemViewModel> customActionMenuItemViewModelProvider,
            Joystick.ICameraJoystickService cameraJoystickService)
        {
            this.LiveThumbnailsControlViewModel = liveThumbnailsControlViewModel;
            this.selectedLiveCameraService = selectedLiveCameraService;
            this.videoControlProvider = videoControlProvider;
            this.viewModeAreaIdentityBuilder = viewModeAreaIdentityBuilder;
            this.liveViewVolumeSetting = liveViewVolumeSetting;
            this.liveViewMuteSetting = liveViewMuteSetting;
            this.videoStretchSetting = videoStretchSetting;
            this.snapshotFileNamer = snapshotFileNamer;
            this.viewService = viewService;
            this.fullScreenWindowProvider = fullScreenWindowProvider;
            this.liveCamerasService = liveCamerasService;
            this.OpenDoorButtonViewModel = openDoorButtonViewModel;
            this.TalkButtonViewModel = talkButtonViewModel;
            this.PtzPresetsControlViewModel = ptzPresetsControlViewModel;
            this.customActionMenuItemViewModelProvider = customActionMenuItemViewModelProvider;
            this.cameraJoystickService = cameraJoystickService;
            // As with the automatic sign-in, only the first workspace after the application started (never after a
            // log-out) opens the full screen.
            this.startInFullScreen = startInFullScreenSetting?.Value == true && logOutService?.HasLoggedOutAtLeastOnce != true;
            this.VolumeIndicatorControlViewModel = volumeIndicatorProvider(this.UpdateVolume);
            this.TakeSnapshotCommand = new RelayCommand(this.TakeSnapshot, () => this.MainVideoControlViewModel != null);
            this.FullScreenCommand = new RelayCommand(() => this.ShowFullScreenAsync().FailOnFaulted());
            this.NextCameraCommand = new RelayCommand(this.selectedLiveCameraService.SelectNextCamera);
            this.PreviousCameraCommand = new RelayCommand(this.selectedLiveCameraService.SelectPreviousCamera);
            splitViewOpenedNotifier.SplitViewOpened += (sender, e) => this.SetStreaming(false);
            this.selectedLiveCameraService.CameraSelectionChanged += (sender, e) => this.UpdateMainVideo();
            // A removed camera or the first added one changes what the selection falls back to.
            ((INotifyCollectionChanged)liveThumbnailsControlViewModel.Cameras).CollectionChanged += (sender, e) => this.UpdateMainVideo();
            this.UpdateMainVideo();
        }

        public LiveThumbnailsControlViewModel LiveThumbnailsControlViewModel { get; }

        /// <summary>
        /// The large video of the selected camera; null while no camera is selected.
        /// </summary>
        public IMainVideoControlViewModel MainVideoControlViewModel
        {
            get => this.Get<IMainVideoControlViewModel>();
            private set => this.Set(value);
        }

        /// <summary>
        /// Unlocks the selected camera's door when it is a door station.
        /// </summary>
        public LiveViewOpenDoorButtonViewModel OpenDoorButtonViewModel { get; }

        /// <summary>
        /// Talks to the selected camera through the computer's microphone (two-way audio).
        /// </summary>
        public TwoWayAudio.TalkButtonViewModel TalkButtonViewModel { get; }

        /// <summary>
        /// Volume and mute of the large video (muted while a door-station call is active).
        /// </summary>
        public ILiveViewVolumeIndicatorViewModel VolumeIndicatorControlViewModel { get; }

        public ICommand TakeSnapshotCommand { get; }

        public ICommand FullScreenCommand { get; }

        public ICommand NextCameraCommand { get; }

        public ICommand PreviousCameraCommand { get; }

        /// <summary>
        /// The PTZ presets of the selected camera.
        /// </summary>
        public IPtzPresetsControlViewModel PtzPresetsControlViewModel { get; }

        /// <summary>
        /// The custom actions of the selected camera; null while no camera is selected.
        /// </summary>
        public ICustomActionMenuItemViewModel CustomActionMenuItemViewModel
        {
            get => this.Get<ICustomActionMenuItemViewModel>();
            private set => this.Set(value);
        }

        public string TrackName => "Live view";

        public HelpId HelpId => HelpId.LiveViewWorkspace;

        public override void OnLoaded()
        {
            base.OnLoaded();
            // Cameras may have been added since the workspace was built; the selection falls back
            // to the first camera.
            if (this.MainVideoControlViewModel?.Camera != this.selectedLiveCameraService.SelectedCamera)
            {
                this.UpdateMainVideo();
            }

            if (this.startInFullScreen)
            {
                this.startInFullScreen = false;
                this.ShowFullScreenAsync().FailOnFaulted();
            }
        }

        private void UpdateMainVideo()
        {
            var camera = this.selectedLiveCameraService.SelectedCamera;
            if (camera?.Equals(this.MainVideoControlViewModel?.Camera) == true)
            {
                return;
            }

            this.cameraJoystickService.SetCamera(camera);
            this.PtzPresetsControlViewModel?.UpdatePtzCapabilities(camera);
            this.CustomActionMenuItemViewModel?.Dispose();
            this.CustomActionMenuItemViewModel = camera == null ? null : this.customActionMenuItemViewModelProvider(camera);
            if (camera == null)
            {
                this.MainVideoControlViewModel = null;
                return;
            }

            // The replaced view is detached before it unloads, so the old stream is stopped here.
            if (this.MainVideoControlViewModel != null)
            {
                this.MainVideoControlViewModel.IsStreamingEnabled = false;
            }

            var viewModel = this.videoControlProvider(new VideoControlViewModelParameters(
                camera,
                StreamProfileQuality.High,
                this.viewModeAreaIdentityBuilder.ToGlobalIdentifier(camera.Id),
                true));
            viewModel.Volume = this.liveViewMuteSetting.Value ? 0 : this.liveViewVolumeSetting.Value;
            viewModel.IsStretchingVideo = this.videoStretchSetting.Value;
            this.MainVideoControlViewModel = viewModel;
        }

        /// <summary>
        /// The full screen streams the cameras itself; the live view behind it stops streaming when
        /// the split opens and starts again once the window has closed.
        /// </summary>
        private async Task ShowFullScreenAsync()
        {
            await this.viewService.ShowAsync<FullScreenWindow>(this, this.fullScreenWindowProvider());
            this.SetStreaming(true);
            // A single full-screen cell took the joystick.
            this.cameraJoystickService.SetCamera(this.MainVideoControlViewModel?.Camera);
        }

        private void SetStreaming(bool isStreaming)
        {
            if (isStreaming)
            {
                this.liveCamerasService.StartStreaming();
            }
            else
            {
                this.liveCamerasService.StopStreaming();
            }

            if (this.MainVideoControlViewModel != null)
            {
                this.MainVideoControlViewModel.IsStreamingEnabled = isStreaming;
            }
        }

        private void UpdateVolume(int volume)
        {
            if (this.MainVideoControlViewModel != null)
            {
                this.MainVideoControlViewModel.Volume = volume;
            }
        }

        private void TakeSnapshot()
        {
            var viewModel = this.MainVideoControlViewModel;
            viewModel?.TakeSnapshot(this.snapshotFileNamer.CreateSnapshotFilePath(viewModel.Camera.Name));
        }
    }
}
