/*
 * Carries the values handed to a network share view model: the camera, its storage configuration
 * and capabilities, two port and view flags, and the OK and troubleshooting commands, all fixed at
 * construction.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using System.Windows.Input;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    internal class NetworkShareViewModelParameters
    {
        /// <summary>
        /// The camera and both commands are checked, while storageConfiguration and
        /// deviceCapabilities are not and may be null; troubleshootingCommand comes before
        /// commandOk, so swapped arguments would not be caught.
        /// </summary>
        public NetworkShareViewModelParameters(StorageConfiguration storageConfiguration, Camera camera, bool isMultiplePortDevice, bool isMultipleViewDevice, DeviceCapabilities deviceCapabilities, ICommand troubleshootingCommand, ICommand commandOk)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(troubleshootingCommand);
            Parameter.RequiresNotNull(commandOk);

            StorageConfiguration = storageConfiguration;
            Camera = camera;
            IsMultiplePortDevice = isMultiplePortDevice;
            IsMultipleViewDevice = isMultipleViewDevice;
            DeviceCapabilities = deviceCapabilities;
            OkCommand = commandOk;
            TroubleshootingCommand = troubleshootingCommand;
        }

        public ICommand OkCommand { get; }

        public ICommand TroubleshootingCommand { get; }

        public StorageConfiguration StorageConfiguration { get; }

        public Camera Camera { get; }

        public bool IsMultiplePortDevice { get; }

        public bool IsMultipleViewDevice { get; }

        public DeviceCapabilities DeviceCapabilities { get; }
    }
}
