using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.LensParam;
using CameraCompanion.Devices.Ptz;
using CameraCompanion.Devices.TiltOrientations;
using CameraCompanion.Media.Status;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Media.Video;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    /// <summary>
    /// Muted preview of one stream profile in the video settings dialog. It starts with the
    /// camera's own profile and restarts with the resolution and frame rate picked, reporting its
    /// data rate under its own video id.
    /// </summary>
    internal class ProfileVideoControlViewModel : VideoControlViewModelBase, IProfileVideoControlViewModel
    {
        private readonly IDataRateObserver dataRateObserver;
        private Resolution resolution;
        private int frameRate;

        public ProfileVideoControlViewModel(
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
            IDataRateObserver dataRateObserver)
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
            this.dataRateObserver = dataRateObserver;
            VideoId = VideoId.New();
            Volume = 0;
            AudioDisabled = true;
        }

        public VideoId VideoId { get; }

        protected override bool IsAllowedToStart => true;

        /// <summary>
        /// Restarts the stream with the new settings; the reported data rate drops to 0 until the
        /// new stream delivers.
        /// </summary>
        public async Task ChangeProfileAsync(Resolution newResolution, int newFrameRate)
        {
            resolution = newResolution;
            frameRate = newFrameRate;

            StopLiveView();
            dataRateObserver.OnNext(new VideoDataRate(VideoId, 0));
            await StartLiveViewAsync();
        }

        protected override async Task<ILiveMediaConfiguration> GetLiveViewConfigAsync(
            IEnumerable<StreamProfile> streamProfiles,
            DeviceInfo deviceInfo,
            uint videoSourceIndex)
        {
            var streamProfile = await GetSelectedStreamProfileAsync(StreamProfileQuality, streamProfiles);
            if (resolution == null || streamProfile == null)
            {
                return new LiveMediaConfiguration(streamProfile, AudioDisabled);
            }

            return new CustomLiveMediaConfiguration(streamProfile, resolution, frameRate);
        }

        protected override void UpdateDataRate(DataRate dataRate)
        {
            dataRateObserver.OnNext(new VideoDataRate(VideoId, dataRate.BytesPerSecond));
        }
    }
}
