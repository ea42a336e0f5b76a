using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Common.Net;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private.Receiver"/> that its callers use.
    /// </summary>
    public interface IReceiver
    {
        Task StartAnnouncementRequestAsync(Action<UdpResponse> reportUdpResponseAction, IReadOnlyCollection<DeviceType> deviceTypes, CancellationToken ct);
    }
}
