using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Common.Service;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.TimeSettings.Private.Ntp.Nvr;
using Common.OS;
using Common.SystemServices;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;
using VapixException = Axis.Vapix.VapixException;

namespace CameraCompanion.Devices.TimeSettings.Private.Installation
{
    /// <summary>
    /// The members of <see cref="NvrTimeInstallation"/> that its callers use.
    /// </summary>
    public interface INvrTimeInstallation
    {
        Task<bool> SetDateTimeAsync(Device device, CancellationToken ct);
    }
}
