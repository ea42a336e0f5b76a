using Axis.Core.Contracts;
using Axis.Core.Logging;
using Common.Net;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private.SearchAgent"/> that its callers use.
    /// </summary>
    public interface ISearchAgent
    {
        Task SearchAsync(IPAddress ipAddress, Action<UdpResponse> reportUdpResponseAction, IReadOnlyCollection<DeviceType> deviceTypes, CancellationToken ct);
    }
}
