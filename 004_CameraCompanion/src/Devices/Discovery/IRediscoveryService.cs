using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core;
using Axis.Vapix;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Threading;
using System;
using static System.FormattableString;

namespace CameraCompanion.Devices.Discovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.RediscoveryService"/> that its callers use.
    /// </summary>
    public interface IRediscoveryService
    {
        Task<ConnectionStatus> WaitForDeviceAsync(ProductType productType, Device device, CancellationToken ct);

        Task<bool> TryRediscoverDeviceAsync(Device device, CancellationToken ct, TimeSpan discoveryTimeout = default);
    }
}
