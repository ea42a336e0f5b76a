/*
 * Supplies the fixed inputs for a Bonjour search for PritaRo devices. It pairs the matching
 * announce request packet with the service name and the PritaRo device type expected in results.
 */
namespace CameraCompanion.Devices.Discovery.Private.Bonjour
{
    using CameraCompanion.Devices.Discovery.Private.Bonjour.Private;
    using System.Collections.Generic;

    internal class BonjourPritaRoSearchInfo : IBonjourSearchInfo
    {
        private const string PritaRo = "axis-nvr"; // the service PritaRoAnnounceRequestPacket asks for

        public BonjourPritaRoSearchInfo()
        {
            // The packet and the Service value must name the same service for results to line up.
            BonjourSearchPacket = PacketData.PritaRoAnnounceRequestPacket;
            ValidDeviceType = DeviceType.PritaRo;
            Service = PritaRo;
        }

        public IReadOnlyList<byte> BonjourSearchPacket { get; }

        public string Service { get; }

        public DeviceType ValidDeviceType { get; }
    }
}
