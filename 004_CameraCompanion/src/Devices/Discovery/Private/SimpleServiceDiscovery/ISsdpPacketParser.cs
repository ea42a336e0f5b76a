using Axis.Core.Contracts;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private.SsdpPacketParser"/> that its callers use.
    /// </summary>
    internal interface ISsdpPacketParser
    {
        SsdpPacket ParseSearchResponsePacket(byte[] udpPacket);
    }
}
