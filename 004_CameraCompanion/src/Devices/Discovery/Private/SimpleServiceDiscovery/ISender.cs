using Axis.Core.Contracts;
using Axis.Core.Logging;
using Common.Net;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private.Sender"/> that its callers use.
    /// </summary>
    public interface ISender
    {
        Task StartAsync(IUdpClientWrapper udpClient, IReadOnlyCollection<DeviceType> deviceTypes, CancellationToken ct);
    }
}
