using System.Net;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.MechanicalPtz
{
    /// <summary>
    /// The video source of a camera that PTZ commands are sent to; the device is reached by its
    /// serial number.
    /// </summary>
    public class PtzDevice
    {
        public PtzDevice(CameraId id, string serialNumber, NetworkCredential credentials, uint videoSourceIndex)
        {
            Id = id;
            SerialNumber = serialNumber;
            Credentials = credentials;
            VideoSourceIndex = videoSourceIndex;
        }

        public CameraId Id { get; }

        public string SerialNumber { get; }

        public NetworkCredential Credentials { get; }

        public uint VideoSourceIndex { get; }
    }
}
