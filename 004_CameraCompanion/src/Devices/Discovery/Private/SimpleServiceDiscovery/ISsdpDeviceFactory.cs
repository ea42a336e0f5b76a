using Axis.Core.Contracts;
using Common.Net;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System;
using CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private.SsdpDeviceFactory"/> that its callers use.
    /// </summary>
    internal interface ISsdpDeviceFactory
    {
        Task<DiscoveredSsdpDevice> GetSsdpDeviceAsync(string location, CancellationToken ct);
    }
}
