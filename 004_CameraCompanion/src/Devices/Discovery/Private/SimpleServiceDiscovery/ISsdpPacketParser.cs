using Axis.Core.Contracts;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private.SsdpPacketParser"/> that its callers use.
    /// </summary>
    public interface ISsdpPacketParser
    {
        SsdpPacket ParseSearchResponsePacket(byte[] udpPacket);
    }
}
