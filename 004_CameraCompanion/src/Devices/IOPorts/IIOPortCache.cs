using Axis.Core.DependencyInjection;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices.IOPorts.Private;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.IOPorts
{
    /// <summary>
    /// The members of <see cref="IOPortCache"/> that its callers use.
    /// </summary>
    public interface IIOPortCache
    {
        Task<IReadOnlyList<IOPort>> GetIOPortsAsync(string serialNumber);
    }
}
