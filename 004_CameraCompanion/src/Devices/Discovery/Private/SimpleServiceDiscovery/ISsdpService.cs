using Axis.Core.Contracts;
using Axis.Core.Logging;
using Common.Net;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private.implementation"/> that its callers use.
    /// </summary>
    public interface ISsdpService
    {
        Task SearchAsync(Action<DiscoveredDevice> progress, IReadOnlyCollection<DeviceType> deviceTypes, CancellationToken ct);
    }
}
