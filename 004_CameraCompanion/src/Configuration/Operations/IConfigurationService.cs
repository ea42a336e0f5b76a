/*
 * Declares configuration entry points in two pairs: device configuration looked up by serial
 * number and camera configuration given a Camera, each with an overload adding an error callback.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration.Operations
{
    public interface IConfigurationService
    {
        Task<bool> ConfigureDeviceAsync(string serialNumber, params IDeviceOperation[] deviceOperationsToExecute);

        Task<bool> ConfigureDeviceAsync(
            string serialNumber, 
            System.Action<Device> onConfigurationErrorAction, 
            params IDeviceOperation[] deviceOperationsToExecute);

        Task<bool> ConfigureCameraAsync(Camera camera, params ICameraOperation[] operations);

        /// <summary>
        /// The camera error callback receives a sequence of cameras, unlike the device overload's
        /// single Device.
        /// </summary>
        Task<bool> ConfigureCameraAsync(
            Camera camera, 
            System.Action<IEnumerable<Camera>> onConfigurationErrorAction,
            params ICameraOperation[] cameraOperationsToExecute);
    }
}
