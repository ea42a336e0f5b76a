using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Restore;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Maintenance
{
    /// <summary>
    /// The members of <see cref="MaintenanceService"/> that its callers use.
    /// </summary>
    public interface IMaintenanceService
    {
        Task<bool> RunMaintenanceOperationAsync(MaintenanceOperation operation, Device device);
    }
}
