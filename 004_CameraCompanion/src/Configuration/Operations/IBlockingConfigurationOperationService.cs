using System;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration.Operations
{
    /// <summary>
    /// Declares running device operations for a serial number, returning a bool. The operations are
    /// a params array, so callers may pass none or several. One overload also takes a Device
    /// callback.
    /// </summary>
    public interface IBlockingConfigurationOperationService
    {
        Task<bool> RunMaintenanceOperationsAsync(string serialNumber, params IDeviceOperation[] deviceOperationsToExecute);

        Task<bool> RunMaintenanceOperationsAsync(string serialNumber, Action<Device> onConfigurationErrorAction, params IDeviceOperation[] deviceOperationsToExecute);
    }
}
