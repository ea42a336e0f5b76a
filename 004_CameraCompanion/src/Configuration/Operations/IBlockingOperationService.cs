/*
 * Declares one async contract that runs device operations on a device and reports a bool result,
 * in four overloads that optionally add other affected devices and a Device error callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Operations
{
    internal interface IBlockingOperationService
    {
        /// <summary>
        /// Operations are a params array, so callers may list them inline or pass none, which gives
        /// a zero-length array.
        /// </summary>
        Task<bool> RunOperationsAsync(Devices.Device device, params IDeviceOperation[] deviceOperationsToExecute);

        Task<bool> RunOperationsAsync(
            Devices.Device device,
            List<Devices.Device> otherAffectedDevices,
            params IDeviceOperation[] deviceOperationsToExecute);

        Task<bool> RunOperationsAsync(Devices.Device device, Action<Devices.Device> onConfigurationErrorAction, params IDeviceOperation[] deviceOperationsToExecute);

        Task<bool> RunOperationsAsync(
            Devices.Device device,
            List<Devices.Device> otherAffectedDevices,
            Action<Devices.Device> onConfigurationErrorAction,
            params IDeviceOperation[] deviceOperationsToExecute);
    }
}
