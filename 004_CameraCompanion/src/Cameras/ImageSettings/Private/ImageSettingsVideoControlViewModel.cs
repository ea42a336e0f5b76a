using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.LensParam;
using CameraCompanion.Devices.Ptz;
using CameraCompanion.Devices.TiltOrientations;
using CameraCompanion.Media.Status;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.Video;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    /// <summary>
    /// Live video beside the image settings, so the user sees the effect of each change; the
    /// dialog shows it muted.
    /// </summary>
    internal class ImageSettingsVideoControlViewModel : VideoControlViewModelBase
    {
        public ImageSettingsVideoControlViewModel(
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
            Volume = 0;
        }

        /// <summary>
        /// The dialog always shows video while open.
        /// </summary>
        protected override bool IsAllowedToStart => true;
    }
}
