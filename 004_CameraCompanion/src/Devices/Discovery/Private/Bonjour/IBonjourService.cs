using Axis.Core.Logging;
using Axis.Core.Threading;
using Common.Net;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Discovery.Private.Bonjour
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.Bonjour.Private.BonjourService"/> that its callers use.
    /// </summary>
    public interface IBonjourService
    {
        Task SearchAsync( Action<DiscoveredDevice> progress, IReadOnlyCollection<DeviceType> deviceTypes, CancellationToken ct);
    }
}
