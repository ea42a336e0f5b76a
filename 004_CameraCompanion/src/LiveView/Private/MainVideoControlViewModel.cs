namespace CameraCompanion.LiveView.Private
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using Axis.UI.Mvvm;
    using Axis.Vapix.Ptz;

    using AxisVideoTransformLib;

    using Cameras;

    using Devices.Cache;
    using Devices.DeviceConnection;
    using Devices.LensParam;
    using Devices.Ptz;
    using Devices.TiltOrientations;

    using global::Common.FileSystem;

    using Media.Snapshot.Result;
    using Media.Status;
    using Media.Streaming;
    using Media.StreamingSessions;
    using Media.StreamProfiles;
    using Media.Video;
    using Media.ViewModes;

    using MechanicalPtz;

    using TiltOrientation = Telvonex.Dewarp.TiltOrientation;

    /// <summary>
    /// The large video of one camera (live view, split cell, sequence): high quality and audio as
    /// asked, mechanical PTZ by click, wheel and direction, dewarp view modes and snapshots.
    /// </summary>
    internal class MainVideoControlViewModel : VideoControlViewModelBase, IMainVideoControlViewModel
    {
        private readonly VideoControlViewModelParameters parameters;
        private readonly IPtzService ptzService;
        private readonly ISnapshotResultService snapshotResultService;
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly Func<ViewModeCollectionViewModelParameters, IViewModeCollectionViewModel> viewModeProvider;
        private readonly Media.Video.ITurnVideoTimeoutService turnVideoTimeoutService;

        public MainVideoControlViewModel(
            VideoControlViewModelParameters parameters,
            IStreamingSessionService streamingSessionService,
            IPtzCapabilitiesCache ptzCapabilitiesCache,
            IDeviceInfoCache deviceInfoCache,
            ITiltOrientationCache tiltOrientationCache,
            ICameraStatusControlViewModel cameraStatusControlViewModel,
            IUrlBuilder urlBuilder,
            IDefaultStreamProfileService defaultStreamProfileService,
            IReconnectionTimer reconnectionTimer,
            IConnectionStatusService connectionStatusService,
            INativeImageHeightCache nativeImageHeightCache,
            ILensProfileCache lensProfileCache,
            IStreamProfilesCache streamProfilesCache,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IPtzService ptzService,
            ISnapshotResultService snapshotResultService,
            IFileSystemOperations fileSystemOperations,
            IHardwareDecodingSetting hardwareDecodingSetting,
            Func<ViewModeCollectionViewModelParameters, IViewModeCollectionViewModel> viewModeProvider,
            Media.Video.ITurnVideoTimeoutService turnVideoTimeoutService) : base(
                parameters,
                streamingSessionService,
                ptzCapabilitiesCache,
                deviceInfoCache,
                tiltOrientationCache,
                cameraStatusControlViewModel,
                urlBuilder,
                defaultStreamProfileService,
                reconnectionTimer,
                connectionStatusService,
                nativeImageHeightCache,
                lensProfileCache,
                streamProfilesCache,
                toVapixDeviceConverter)
        {
            this.parameters = parameters;
            this.ptzService = ptzService;
            this.snapshotResultService = snapshotResultService;
            this.fileSystemOperations = fileSystemOperations;
            this.viewModeProvider = viewModeProvider;
            this.turnVideoTimeoutService = turnVideoTimeoutService;
            this.IsHardwareDecodingEnabled = hardwareDecodingSetting.Value?.IsEnabled ?? false;
            this.AdapterId = hardwareDecodingSetting.Value?.AdapterId ?? 0;
            this.HasPtzSupport = parameters.HasPtzSupport;
            // Mechanical PTZ is the mode until the user turns it off; it acts only on PTZ cameras.
            this.IsUsingMechanicalPtz = true;

            // Mechanical PTZ commands act only while the camera has PTZ and mechanical PTZ is the
            // chosen mode.
            this.PtzCenterOnPointCommand = new RelayCommand(p => this.CenterOnPoint((Point)p), p => this.CanUseMechanicalPtz && p is Point);
            this.PtzZoomCommand = new RelayCommand(p => this.RunPtz(d => this.ptzService.ZoomAsync(d, Convert.ToInt32(p))), p => this.CanUseMechanicalPtz && p != null);
            this.PtzPanTiltCommand = new RelayCommand(p => this.RunPtz(d => this.ptzService.MoveAsync(d, (PtzDirection)p)), p => this.CanUseMechanicalPtz && p is PtzDirection);
        }

        public bool IsStretchingVideo
        {
            get => this.Get<bool>();
            set => this.Set(value);
        }

        public bool IsInSplit => this.parameters.IsInSplit;

        public bool HasPtzSupport
        {
            get => this.Get<bool>();
            private set => this.Set(value);
        }

        public ICommand PtzCenterOnPointCommand { get; }

        public ICommand PtzZoomCommand { get; }

        public ICommand PtzPanTiltCommand { get; }

        public bool IsUsingMechanicalPtz
        {
            get => this.Get<bool>();
            set => this.Set(value);
        }

        public bool IsUsingDigitalPtz => this.ViewModeCollectionViewModel?.IsSelectedViewModeSingleView ?? false;

        public string SaveSnapshotToPath
        {
            get => this.Get<string>();
            set => this.Set(value);
        }

        /// <summary>
        /// The file of the last snapshot taken, flashed over the video; the flash control clears it.
        /// </summary>
        public string SnapshotTakenPath
        {
            get => this.Get<string>();
            set => this.Set(value);
        }

        public bool IsHardwareDecodingEnabled { get; }

        public uint AdapterId { get; }

        public bool IsDewarpEffectSupported
        {
            get => this.Get<bool>();
            private set => this.Set(value);
        }

        public TiltOrientation TiltOrientation
        {
            get => this.Get<TiltOrientation>();
            set
            {
                this.Set(value);
                // Any mounting other than Normal (ceiling, desk or wall) is dewarped.
                this.IsDewarpEffectSupported = value != TiltOrientation.Normal;
            }
        }

        /// <summary>
        /// In a split several controls share the keyboard, so dewarp leaves it alone there.
        /// </summary>
        public bool DisableDewarpKeyboardCapturing => this.parameters.IsInSplit;

        public IViewModeCollectionViewModel ViewModeCollectionViewModel
        {
            get => this.Get<IViewModeCollectionViewModel>();
            private set => this.Set(value);
        }

        protected override bool IsAllowedToStart => true;

        private bool CanUseMechanicalPtz => this.HasPtzSupport && this.IsUsingMechanicalPtz;

        /// <summary>
        /// Takes a snapshot into the given file path (see ISnapshotFileNamer); the view renders the
        /// video when the path changes and reports back through SnapshotCompleted.
        /// </summary>
        public void TakeSnapshot(string path)
        {
            this.SaveSnapshotToPath = path;
        }

        public void SnapshotCompleted(string path)
        {
            // The path is cleared so the next snapshot is a change even to the same path.
            this.SaveSnapshotToPath = null;
            this.snapshotResultService.GetPresenter(this, this.fileSystemOperations.FileExists(path)).ShowResult(path);
        }

        public void ShowSnapshotTakenIndication(string path)
        {
            this.SnapshotTakenPath = path;
        }

        public override async Task OnLoadedAsync()
        {
            this.turnVideoTimeoutService.HighQualityTimeout += this.OnHighQualityTimeout;
            await base.OnLoadedAsync();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            this.turnVideoTimeoutService.HighQualityTimeout -= this.OnHighQualityTimeout;
            this.turnVideoTimeoutService.StopCountdown(this.Camera.Id);
            this.ViewModeCollectionViewModel?.Dispose();
            this.ViewModeCollectionViewModel = null;
        }

        protected override void NotifyCapabilitiesUpdated(PtzCapabilities ptzCapabilities, CameraCompanion.Devices.TiltOrientations.TiltOrientation tiltOrientation)
        {
            this.HasPtzSupport = this.parameters.HasPtzSupport || (ptzCapabilities?.IsPtzSupported ?? false);
            this.TiltOrientation = ConvertTiltOrientation(tiltOrientation);
        }

        protected override void OnDewarpTransformChanged(IDewarpingTransform dewarpingTransform)
        {
            // The previous view mode collection is disposed before it is replaced; a null transform
            // leaves no view modes. Digital PTZ follows the new collection's selected mode.
            this.ViewModeCollectionViewModel?.Dispose();
            this.ViewModeCollectionViewModel = dewarpingTransform == null
                ? null
                : this.viewModeProvider(new ViewModeCollectionViewModelParameters(
                    this.Camera.Id,
                    this.TiltOrientation,
                    dewarpingTransform,
                    this.parameters.IsViewModesLinked,
                    this.parameters.ViewModeIdentifier,
                    this.NotifyAllPropertiesChanged));
            this.OnPropertyChanged(nameof(this.IsUsingDigitalPtz));
        }

        /// <summary>
        /// High quality over a relayed (TURN) connection is limited in time: each high-quality
        /// start counts down, and a stream restarted just after the time ran out gets the low profile.
        /// </summary>
        protected override async Task<ILiveMediaConfiguration> GetLiveViewConfigAsync(IEnumerable<StreamProfile> streamProfiles, Devices.DeviceInfo deviceInfo, uint videoSourceIndex)
        {
            if (this.StreamProfileQuality == StreamProfileQuality.High && !this.turnVideoTimeoutService.IsHighQualityAllowed(this.Camera.Id))
            {
                return new LiveMediaConfiguration(await this.GetSelectedStreamProfileAsync(StreamProfileQuality.Low, streamProfiles), this.AudioDisabled);
            }

            if (this.StreamProfileQuality == StreamProfileQuality.High)
            {
                await this.turnVideoTimeoutService.StartCountdownAsync(this.Camera);
            }

            return await base.GetLiveViewConfigAsync(streamProfiles, deviceInfo, videoSourceIndex);
        }

        private void OnHighQualityTimeout(object sender, Media.Video.HighQualityTimeoutEventArgs e)
        {
            // Only a stream still connected (not stopped meanwhile) is restarted, while the
            // time-out is fresh, so the new stream takes the low profile.
            if (e.CameraId != this.Camera.Id || this.ConnectionUrl == null)
            {
                return;
            }

            this.StopLiveView();
            this.StartLiveViewAsync().FailOnFaulted();
        }

        private static TiltOrientation ConvertTiltOrientation(CameraCompanion.Devices.TiltOrientations.TiltOrientation tiltOrientation)
        {
            switch (tiltOrientation)
            {
                case CameraCompanion.Devices.TiltOrientations.TiltOrientation.Ceiling:
                    return TiltOrientation.Ceiling;
                case CameraCompanion.Devices.TiltOrientations.TiltOrientation.Desk:
                    return TiltOrientation.Desk;
                case CameraCompanion.Devices.TiltOrientations.TiltOrientation.Wall:
                    return TiltOrientation.Wall;
                default:
                    return TiltOrientation.Normal;
            }
        }

        private void CenterOnPoint(Point point)
        {
            // The point is in pixels of the video as shown at its native resolution.
            var resolution = this.Resolution;
            this.RunPtz(d => this.ptzService.CenterAsync(
                d,
                new PtzCenterCoordinates((int)point.X, (int)point.Y, (int)resolution.Width, (int)resolution.Height)));
        }

        private void RunPtz(Func<PtzDevice, System.Threading.Tasks.Task> action)
        {
            action(new PtzDevice(this.Camera.Id, this.Camera.SerialNumber, this.Camera.Credentials, this.Camera.VideoSourceIndex)).FailOnFaulted();
        }
    }
}
