/*
 * Live video control used inside the motion detection dialog. It passes every dependency to
 * VideoControlViewModelBase, mutes the volume, and selects the VbrMaxBitrate H.264 quality mode.
 * It always allows starting and always allows unlimited streaming over TURN. It also chooses which
 * stream profile feeds the live view for the device and video source.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using AxisVideoElementLib;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.LensParam;
    using CameraCompanion.Devices.Ptz;
    using CameraCompanion.Devices.TiltOrientations;
    using CameraCompanion.Media.Status;
    using CameraCompanion.Media.StreamingSessions;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Media.Video;
    using CameraCompanion.Media.Streaming;
    using CameraCompanion.Media;

    /// <summary>
    ///     The motion detection camera control view model.
    /// </summary>
    internal class VmdVideoControlViewModel : VideoControlViewModelBase, IVmdVideoControlViewModel
    {
        /// <summary>
        /// Source index treated as the primary view. On multi-view devices, any other index
        /// bypasses profile lookup.
        /// </summary>
        private const uint DefaultVideoSourceIndex = 0;
        /// <summary>
        /// Kept because GetLiveViewConfig needs its default high profile name prefix.
        /// </summary>
        private readonly IStreamProfileSettingsService streamProfileSettingsService;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="VmdVideoControlViewModel"/> class.
        /// </summary>
        /// <param name="parameters">The view model parameters.</param>
        /// <param name="streamingSessionService">The streaming session service.</param>
        /// <param name="ptzCapabilitiesCache">The PTZ capabilities cache.</param>
        /// <param name="deviceInfoCache">The device info cache.</param>
        /// <param name="tiltOrientationCache">The tilt orientation cache.</param>
        /// <param name="cameraStatusControlViewModel">The camera status control viewmodel.</param>
        /// <param name="urlBuilder">The URL builder.</param>
        /// <param name="streamProfileSettingsService">The stream profile settings service.</param>
        /// <param name="reconnectionTimer">The reconnection timer.</param>
        /// <param name="connectionStatusService">The connection status service.</param>
        /// <param name="turnVideoTimeoutService">The turn video timeout service.</param>
        /// <param name="nativeImageHeightCache">The native image height cache.</param>
        public VmdVideoControlViewModel(VideoControlViewModelParameters parameters, 
        IStreamingSessionService streamingSessionService, 
        IPtzCapabilitiesCache ptzCapabilitiesCache, 
        IDeviceInfoCache deviceInfoCache, 
        ITiltOrientationCache tiltOrientationCache, 
        ICameraStatusControlViewModel cameraStatusControlViewModel,
        IUrlBuilder urlBuilder, 
        IStreamProfileSettingsService streamProfileSettingsService,
        IReconnectionTimer reconnectionTimer,
        IConnectionStatusService connectionStatusService,
        ITurnVideoTimeoutService turnVideoTimeoutService,
        INativeImageHeightCache nativeImageHeightCache,
        ILensProfileCache lensProfileCache,
        IStreamProfilesCache streamProfilesCache)
            : base(
            parameters, 
            streamingSessionService, 
            ptzCapabilitiesCache, 
            deviceInfoCache, 
            tiltOrientationCache, 
            cameraStatusControlViewModel, 
            urlBuilder, 
            streamProfileSettingsService, 
            reconnectionTimer, 
            connectionStatusService, 
            turnVideoTimeoutService,
            nativeImageHeightCache,
            lensProfileCache,
            streamProfilesCache)
        {
            this.streamProfileSettingsService = streamProfileSettingsService;
            // The motion dialog plays video muted.
            this.Volume = 0;
            this.QualityMode = H264QualityMode.VbrMaxBitrate;
        }

        /// <summary>
        /// Height and width are stored through the base class Get and Set helpers, with no
        /// validation or range check.
        /// </summary>
        public double VideoHeight
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public double VideoWidth
        {
            get { return base.Get<double>(); }
            set { base.Set(value); }
        }

        /// <summary>
        /// Unconditionally permits starting the stream, whatever state the base class would
        /// otherwise consider.
        /// </summary>
        protected override bool IsAllowedToStart
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Always true, so streaming over TURN is not limited for this control.
        /// </summary>
        protected override bool AllowUnlimitedStreamingOverTurn
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// For example, a multi-view device at source 2 gets a null profile, true and 2. The same
        /// device at source 0 gets the profile whose name matches DefaultHighProfileNamePrefix. A
        /// single-view device gets the profile named by GetCameraStreamProfileName for the current
        /// quality and source.
        /// </summary>
        protected override ILiveMediaConfiguration GetLiveViewConfig(
            IEnumerable<StreamProfile> streamProfiles,
            Devices.DeviceInfo deviceInfo,
            uint videoSourceIndex)
        {
            // Non-default sources on multi-view devices return early with no stream profile.
            if (deviceInfo.IsMultipleViewDevice && videoSourceIndex != DefaultVideoSourceIndex)
            {
                return new MotionDetectionLiveMediaConfiguration(null, true, videoSourceIndex);
            }

            // On multi-view devices, the prefix is compared with EqualsIgnoreCase against whole
            // profile names, not used as a prefix match.
            string cameraStreamProfileName = deviceInfo.IsMultipleViewDevice
                ? this.streamProfileSettingsService.DefaultHighProfileNamePrefix
                : GetCameraStreamProfileName(this.StreamProfileQuality, videoSourceIndex, deviceInfo);

            // FirstOrDefault yields null when no profile name matches, so the configuration can
            // also receive a null profile on this path.
            return new MotionDetectionLiveMediaConfiguration(streamProfiles.FirstOrDefault(s => s.Name.EqualsIgnoreCase(cameraStreamProfileName)), deviceInfo.IsMultipleViewDevice, videoSourceIndex);
        }
    }
}
