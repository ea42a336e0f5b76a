using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Devices.Discovery.Private.Bonjour;
using CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery;
using Log = Axis.Core.Logging.Log;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Discovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.DiscoveryService"/> that its callers use.
    /// </summary>
    public interface IDiscoveryService
    {
        Task<DiscoveredDevice> TryFindDeviceAsync(string serialNumber, CancellationToken ct, TimeSpan? timeout = null);

        Task<DiscoveredDevice> TryFindDeviceAsync(string address, TimeSpan? timeout = null);

        Task GetCameraDevicesAsync(Action<DiscoveredDevice> deviceFoundAction, CancellationToken ct);

        Task GetDevicesAsync(Action<DiscoveredDevice> deviceFoundAction, CancellationToken ct);

        Task GetNasDevicesAsync(Action<DiscoveredDevice> progress, CancellationToken ct);

        Task GetNvrDevicesAsync(Action<DiscoveredDevice> progress, DiscoveryTypes discoveryTypes, CancellationToken ct);
    }
}
