/*
 * Provides the live video shown in the motion detection dialog. Streaming, reconnection and status
 * come from the base class; this class only decides which stream profile to request for each video
 * source. Audio volume starts at zero, quality mode is high, and starting is never held back. On
 * multi-view devices only the default source gets a named profile, and other sources get none.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Dialog
{
    using AxisVideoElementLib;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.Ptz;
    using CameraCompanion.Devices.TiltOrientations;
    using CameraCompanion.Media.StreamingSessions;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Media.Video;
    using CameraCompanion.Media.Status;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Devices.DeviceConnection;
    using CameraCompanion.Media.Streaming;

    internal class VmdVideoControlViewModel
        : VideoControlViewModelBase,
          IVmdVideoControlViewModel
    {
        /// <summary>
        /// The source index treated as the primary view on multi-view devices.
        /// </summary>
        private const uint DefaultVideoSourceIndex = 0;
        /// <summary>
        /// Also handed to the base class; kept here to read the high profile name prefix used for
        /// multi-view devices.
        /// </summary>
        private readonly IDefaultStreamProfileService defaultStreamProfileService;

        public VmdVideoControlViewModel(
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
            Devices.LensParam.ILensProfileCache lensProfileCache,
            IStreamProfilesCache streamProfilesCache,
            IToVapixDeviceConverter toVapixDeviceConverter)
            : base(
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
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.Volume = 0;
            this.QualityMode = H264QualityMode.High;
        }

        public double VideoHeight
        {
            get => Get<double>();
            set => Set(value);
        }

        public double VideoWidth
        {
            get => Get<double>();
            set => Set(value);
        }

        /// <summary>
        /// Unconditionally true, so this control never blocks the base class from starting the
        /// stream.
        /// </summary>
        protected override bool IsAllowedToStart => true;

        protected override async Task<ILiveMediaConfiguration> GetLiveViewConfigAsync(
            System.Collections.Generic.IEnumerable<StreamProfile> streamProfiles,
            DeviceInfo deviceInfo,
            uint videoSourceIndex)
        {
            // A non-default source on a multi-view device returns at once with a null profile, the
            // multiple-view flag set and its index. No profile lookup or await happens on this
            // path.
            if (deviceInfo.IsMultipleViewDevice && videoSourceIndex != DefaultVideoSourceIndex)
            {
                return new MotionDetectionLiveMediaConfiguration(null, true, videoSourceIndex);
            }

            // Example: a multi-view device at index 0 uses DefaultHighProfileNamePrefix as the
            // name. A single-view device asks the camera for its profile name at the current
            // StreamProfileQuality, which the dialog sets to High.
            string cameraStreamProfileName = deviceInfo.IsMultipleViewDevice
                ? this.defaultStreamProfileService.DefaultHighProfileNamePrefix
                : await this.GetCameraStreamProfileNameAsync(this.StreamProfileQuality);

            return new MotionDetectionLiveMediaConfiguration(
                streamProfiles.FirstOrDefault(s => s.Name.EqualsIgnoreCase(cameraStreamProfileName)),
                deviceInfo.IsMultipleViewDevice,
                videoSourceIndex);
        }
    }
}
