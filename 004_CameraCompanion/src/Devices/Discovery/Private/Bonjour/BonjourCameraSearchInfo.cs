/*
 * Supplies the fixed inputs for a Bonjour camera search: the request packet to send, the service
 * name, and the device type that results should have. All three are set once in the constructor.
 */
namespace CameraCompanion.Devices.Discovery.Private.Bonjour
{
    using CameraCompanion.Devices.Discovery.Private.Bonjour.Private;
    using System.Collections.Generic;

    internal class BonjourCameraSearchInfo : IBonjourSearchInfo
    {
        /// <summary>
        /// Bonjour service name recorded for camera searches.
        /// </summary>
        private const string AxisVideo = "axis-video";

        public BonjourCameraSearchInfo()
        {
            BonjourSearchPacket = PacketData.CameraAnnounceRequestPacket;
            ValidDeviceType = DeviceType.Camera;
            Service = AxisVideo;
        }

        public IReadOnlyList<byte> BonjourSearchPacket { get; }

        public string Service { get; }

        public DeviceType ValidDeviceType { get; }
    }
}
