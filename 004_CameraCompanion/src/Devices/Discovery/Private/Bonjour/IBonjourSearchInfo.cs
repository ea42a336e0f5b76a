using CameraCompanion.Devices.Discovery.Private.Bonjour.Private;
using System.Collections.Generic;

namespace CameraCompanion.Devices.Discovery.Private.Bonjour
{
    /// <summary>
    /// The members of <see cref="BonjourCameraSearchInfo"/> that its callers use.
    /// </summary>
    public interface IBonjourSearchInfo
    {
        IReadOnlyList<byte> BonjourSearchPacket { get; }

        string Service { get; }

        DeviceType ValidDeviceType { get; }
    }
}
