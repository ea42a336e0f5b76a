/*
 * Drives one camera's video tile in the thumbnail strip on top of VideoControlViewModelBase.
 * Whether it may stream is tied to the show-video-in-thumbnails setting through IsAllowedToStart,
 * and while loaded it starts or stops the live view when that setting is toggled. Changes to the
 * status view model's Status, IsShowingVideo and IsWaiting refresh all of its bindings. After
 * loading, it reads the camera's tilt orientation to decide dewarp support. Each dewarp transform
 * change rebuilds the view mode collection and disposes the previous one.
 */
namespace CameraCompanion.LiveView.Thumbnails.Private
{
    using System.Threading.Tasks;

    using AxisVideoTransformLib;

    using Cameras;

    using Devices.Cache;
    using Devices.DeviceConnection;
    using Devices.Ptz;
    using Devices.TiltOrientations;

    using Media.Status;
    using Media.StreamingSessions;
    using Media.StreamProfiles;
    using Media.Video;
    using Media.ViewModes;

    using Telvonex.Dewarp;
    using Axis.UI.Mvvm;

    using Devices.LensParam;

    using TiltOrientation = Telvonex.Dewarp.TiltOrientation;

    internal class ThumbnailVideoControlViewModel : VideoControlViewModelBase, IThumbnailVideoControlViewModel
    {
        private readonly ITiltOrientationCache tiltOrientationCache;
        private readonly IThumbnailDisplayService thumbnailDisplayService;
        /// <summary>
        /// Factory for the view mode collection, called again on every dewarp transform change.
        /// </summary>
        private readonly System.Func<ViewModeCollectionViewModelParameters, IViewModeCollectionViewModel> provider;
        private readonly PropertyObserver<ICameraStatusControlViewModel> statusObserver;
        private readonly string viewModeIdentifier;

        public ThumbnailVideoControlViewModel(
            VideoControlViewModelParameters parameters,
            IStreamingSessionService streamingSessionService,
            IPtzCapabilitiesCache ptzCapabilitiesCache,
            IDeviceInfoCache deviceInfoCache,
            ITiltOrientationCache tiltOrientationCache,
            ICameraStatusControlViewModel cameraStatusControlViewModel,
            IUrlBuilder urlBuilder,
            IDefaultStreamProfileService defaultStreamProfileNameBuilder,
            IReconnectionTimer reconnectionTimer,
            IThumbnailDisplayService thumbnailDisplayService,
            IConnectionStatusService connectionStatusService,
            System.Func<ViewModeCollectionViewModelParameters, IViewModeCollectionViewModel> provider,
            INativeImageHeightCache nativeImageHeightCache,
            ILensProfileCache lensProfileCache,
            IStreamProfilesCache streamProfilesCache,
            IToVapixDeviceConverter toVapixDeviceConverter) : base(
                parameters,
                streamingSessionService,
                ptzCapabilitiesCache,
                deviceInfoCache,
                tiltOrientationCache,
                cameraStatusControlViewModel,
                urlBuilder,
                defaultStreamProfileNameBuilder,
                reconnectionTimer,
                connectionStatusService,
                nativeImageHeightCache,
                lensProfileCache,
                streamProfilesCache,
                toVapixDeviceConverter)
        {
            this.tiltOrientationCache = tiltOrientationCache;
            this.thumbnailDisplayService = thumbnailDisplayService;
            this.provider = provider;
            // Each handler refreshes every binding, so IsShowingVideo and the status display
            // follow the status view model.
            this.statusObserver = new PropertyObserver<ICameraStatusControlViewModel>(this.CameraStatusControlViewModel);
            this.statusObserver.RegisterHandler(scv => scv.Status, a => this.NotifyAllPropertiesChanged());
            this.statusObserver.RegisterHandler(scv => scv.IsShowingVideo, a => this.NotifyAllPropertiesChanged());
            this.statusObserver.RegisterHandler(scv => scv.IsWaiting, a => this.NotifyAllPropertiesChanged());
            this.viewModeIdentifier = parameters.ViewModeIdentifier;
            // Thumbnail tiles are set to play without audio.
            this.AudioDisabled = true;
        }

        /// <inheritdoc />
        public TiltOrientation TiltOrientation
        {
            get => this.Get<TiltOrientation>();

            private set => this.Set(value);
        }

        /// <inheritdoc />
        public IViewModeCollectionViewModel ViewModeCollectionViewModel
        {
            get => this.Get<IViewModeCollectionViewModel>();

            private set => this.Set(value);
        }

        /// <inheritdoc />
        public bool IsDewarpEffectSupported
        {
            get => this.Get<bool>();

            private set => this.Set(value);
        }

        /// <inheritdoc />
        public bool IsMultipleStreamsAllowed => this.thumbnailDisplayService.ShowVideoInThumbnails;

        /// <inheritdoc />
        public bool IsSelected
        {
            get => this.Get<bool>();
            set
            {
                this.Set(value);

                // Selecting starts the live view only when thumbnail video is on; clearing the
                // selection does not stop it here.
                if (this.IsAllowedToStart && value)
                {
                    this.StartLiveViewAsync().FailOnFaulted();
                }

                this.NotifyAllPropertiesChanged();
            }
        }

        /// <inheritdoc />
        public bool IsShowingVideo => this.IsAllowedToStart && this.CameraStatusControlViewModel.IsShowingVideo;

        /// <inheritdoc />
        protected override bool IsAllowedToStart => this.IsMultipleStreamsAllowed;

        /// <inheritdoc />
        public override void OnLoaded()
        {
            base.OnLoaded();
            // Removed again in OnUnloaded, so setting toggles reach only loaded tiles.
            this.thumbnailDisplayService.VideoInThumbnailsChanged += this.OnVideoInThumbnailsChanged;
        }

        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();

            // Read from the cache by camera Id after the base load finishes. Normal, and any value
            // the conversion does not recognise, means dewarp is not supported.
            this.TiltOrientation = await this.GetTiltOrientationFromCacheAsync();
            this.IsDewarpEffectSupported = this.TiltOrientation != TiltOrientation.Normal;
        }

        /// <inheritdoc />
        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // Disposed and cleared so a later load or transform change starts with no view mode
            // collection.
            this.ViewModeCollectionViewModel?.Dispose();
            this.ViewModeCollectionViewModel = null;

            this.thumbnailDisplayService.VideoInThumbnailsChanged -= this.OnVideoInThumbnailsChanged;
        }

        /// <inheritdoc />
        protected override void OnDewarpTransformChanged(IDewarpingTransform dewarpingTransform)
        {
            // The old collection is disposed before it is replaced, and a null transform leaves no
            // collection. The new one is built with the TiltOrientation current at that moment and
            // with NotifyAllPropertiesChanged as its callback into this tile.
            this.ViewModeCollectionViewModel?.Dispose();
            this.ViewModeCollectionViewModel = dewarpingTransform == null
                ? null
                : this.provider(new ViewModeCollectionViewModelParameters(
                    this.Camera.Id,
                    this.TiltOrientation,
                    dewarpingTransform,
                    true,
                    this.viewModeIdentifier,
                    this.NotifyAllPropertiesChanged));
        }

        private void OnVideoInThumbnailsChanged(object sender, VideoInThumbnailsEventArgs e)
        {
            // Turning video on reports connecting before starting the live view. Turning it off
            // stops the view first and then reports that streaming is not allowed, so the status
            // ends in that state.
            if (e.IsShowingVideo)
            {
                this.CameraStatusControlViewModel.ReportConnecting();
                this.StartLiveViewAsync().FailOnFaulted();
            }
            else
            {
                this.StopLiveView();
                this.CameraStatusControlViewModel.ReportNoStreamingAllowed();
            }

            this.NotifyAllPropertiesChanged();
        }

        private async Task<TiltOrientation> GetTiltOrientationFromCacheAsync()
        {
            // Awaits the cache lookup for this camera's Id and converts the device enum into the
            // dewarp library's.
            return ConvertTiltOrientation(await this.tiltOrientationCache.GetTiltOrientationAsync(this.Camera.Id));
        }

        private static TiltOrientation ConvertTiltOrientation(CameraCompanion.Devices.TiltOrientations.TiltOrientation tiltOrientation)
        {
            // Maps the device tilt enum to the dewarp library enum of the same name, which the
            // alias at the top selects. Ceiling, Desk and Wall map by name, and anything else
            // becomes Normal.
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
    }
}
