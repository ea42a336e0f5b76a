using Axis.Vapix;
using CameraCompanion.Devices;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// A camera's video source as the device API reaches it, together with the device it belongs to
    /// and whether that device has several ports or several views.
    /// </summary>
    public class VapixCamera : VapixVideoSource
    {
        public VapixCamera(Device device, string address, int port, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice, VapixSecurityMode securityMode)
            : base(address, port, device.Credentials, (int)videoSourceIndex, securityMode)
        {
            Device = device;
            IsMultiplePortDevice = isMultiplePortDevice;
            IsMultipleViewDevice = isMultipleViewDevice;
        }

        public Device Device { get; }

        public bool IsMultiplePortDevice { get; }

        public bool IsMultipleViewDevice { get; }

        /// <summary>
        /// A device with one port per sensor but a single view addresses each source through its
        /// own index; other devices use index 0 for device-wide settings.
        /// </summary>
        public bool IsMultiplePortButNotMultipleView => IsMultiplePortDevice && !IsMultipleViewDevice;
    }
}
