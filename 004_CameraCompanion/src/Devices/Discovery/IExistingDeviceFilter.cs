using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Parameters;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Wrappers.Vapix.Param;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.Discovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.ExistingDeviceFilter"/> that its callers use.
    /// </summary>
    public interface IExistingDeviceFilter
    {
        Task<bool> HasMoreVideoPortsToAddAsync(string serialNumber, CancellationToken ct);
    }
}
