/*
 * Supplies the fixed inputs for a Bonjour NAS search: the request packet, the service name, and
 * the device type expected in results. All three are set once in the constructor.
 */
namespace CameraCompanion.Devices.Discovery.Private.Bonjour
{
    using CameraCompanion.Devices.Discovery.Private.Bonjour.Private;
    using System.Collections.Generic;

    internal class BonjourNasSearchInfo : IBonjourSearchInfo
    {
        /// <summary>
        /// Bonjour service name recorded for NAS searches.
        /// </summary>
        private const string AfpOverTcp = "afpovertcp";

        public BonjourNasSearchInfo()
        {
            BonjourSearchPacket = PacketData.NasAnnounceRequestPacket;
            ValidDeviceType = DeviceType.Nas;
            Service = AfpOverTcp;
        }

        public IReadOnlyList<byte> BonjourSearchPacket { get; }

        public string Service { get; }

        public DeviceType ValidDeviceType { get; }
    }
}
