namespace CameraCompanion.Cameras
{
    using System.Net;

    using CameraCompanion.Devices.DeviceConnection;

    /// <summary>
    /// This class extends <see cref="Camera"/> to include data that is essential for adding
    /// cameras to VMS.
    /// </summary>
    public class AddableCamera : Camera
    {
        /// <summary>
        /// The serial number is taken from connectionInfo rather than passed separately, so
        /// connectionInfo must not be null and must describe this camera.
        /// </summary>
        public AddableCamera(
            CameraId id,
            string name,
            DeviceConnectionInfo connectionInfo,
            NetworkCredential credentials,
            uint videoSourceIndex,
            string localAddressInOriginalSite)
            : base(
                  id,
                  name,
                  connectionInfo.SerialNumber,
                  credentials,
                  videoSourceIndex)
        {
            this.ConnectionInfo = connectionInfo;
            this.LocalAddressInOriginalSite = localAddressInOriginalSite;
        }

        /// <summary>
        /// Gets <see cref="DeviceConnectionInfo"/> that is used to configure VMS server.
        /// </summary>
        public DeviceConnectionInfo ConnectionInfo { get; }

        /// <summary>
        /// Gets local address in the original site that is required for VMS configuration.
        /// </summary>
        public string LocalAddressInOriginalSite { get; }
    }
}
