namespace CameraCompanion.Cameras
{
    using Axis.Vapix;
    using CameraCompanion.Devices;
    using CameraCompanion.SetupWizard;
    using CameraCompanion.SetupWizard.InstallCameras;

    /// <summary>
    /// Static class containing methods for converting one camera-related entity to another.
    /// </summary>
    public static class CameraConversionExtensions
    {
        /// <summary>
        /// Creates a <see cref="Camera"/> from the supplied <paramref name="source"/> instance.
        /// </summary>
        /// <param name="source">Source instance.</param>
        /// <returns>An initialized <see cref="Camera"/> instance.</returns>
        public static Camera ToCamera(this InstallCamera source)
        {
            // Each call creates a fresh CameraId, so converting the same InstallCamera twice
            // yields two different cameras.
            return new Camera(CameraId.NewId(), source.Name, source.SerialNumber, source.Credentials, source.VideoSourceIndex);
        }

        /// <summary>
        /// Creates a <see cref="VapixVideoSource"/> from the supplied <paramref name="source"/> instance.
        /// </summary>
        /// <param name="source">Source instance.</param>
        /// <param name="videoSourceIndex">Video source index.</param>
        /// <returns>An initialized <see cref="VapixVideoSource"/> instance.</returns>
        public static VapixVideoSource ToVapixVideoSource(this VapixDevice source, int videoSourceIndex)
        {
            // Copies address, port, credentials and security mode from the device and adds the
            // given video source index, for multi-source devices.
            return new VapixVideoSource(source.Address, source.Port, source.Credentials, videoSourceIndex, source.SecurityMode, null);
        }

        /// <summary>
        /// Creates a <see cref="VapixDevice"/> from the supplied <paramref name="source"/> instance.
        /// </summary>
        /// <param name="source">Source instance.</param>
        /// <returns>An initialized <see cref="VapixDevice"/> instance.</returns>
        public static VapixDevice ToVapixRootDevice(this VapixDevice source)
        {
            // Keeps the source password but swaps the user name for the default account name, so
            // the result only works if that account shares the password.
            return new VapixDevice(
                source.Address,
                source.Port,
                new System.Net.NetworkCredential(Sites.Access.Password.DefaultCredentials.AxisUserName, source.Credentials.Password),
                source.SecurityMode,
                null);
        }

        /// <summary>
        /// Creates a <see cref="Device"/> from the supplied <paramref name="source"/> instance.
        /// </summary>
        /// <param name="source">Source instance.</param>
        /// <returns>An initialized <see cref="Device"/> instance.</returns>
        public static Device ToDevice(this InstallCamera source)
        {
            // Only the serial number and credentials are carried over; name, video source index
            // and other setup data are dropped.
            return new Device(source.SerialNumber, source.Credentials);
        }

        /// <summary>
        /// Creates a <see cref="InstallCamera"/> from the supplied <paramref name="wizardCamera"/> instance.
        /// </summary>
        /// <param name="wizardCamera">WizardCamera instance.</param>
        /// <returns>An initialized <see cref="InstallCamera"/> instance.</returns>
        public static InstallCamera ToInstallCamera(this WizardCamera wizardCamera)
        {
            // The argument order must match the InstallCamera constructor, which takes the video
            // source index and multi-device flags before the serial number.
            return new InstallCamera(wizardCamera.Name, wizardCamera.Credentials, wizardCamera.VideoSourceIndex, wizardCamera.IsMultiplePortDevice, wizardCamera.IsMultipleViewDevice, wizardCamera.VideoSourceCount,
                wizardCamera.SerialNumber, wizardCamera.StorageInformation,
                wizardCamera.TiltOrientation, wizardCamera.ModelName, wizardCamera.FirmwareVersion, wizardCamera.DeviceCapabilities,
                wizardCamera.ProductType);
        }
    }
}
