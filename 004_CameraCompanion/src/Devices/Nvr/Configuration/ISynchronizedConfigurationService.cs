using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Firmware;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Nvr.Configuration
{
    /// <summary>
    /// The members of SynchronizedConfigurationService that its callers use.
    /// </summary>
    internal interface ISynchronizedConfigurationService
    {
        Task StopRecordingsAsync(IEnumerable<Device> devices);

        Task RemoveTunnelLinksAsync(IEnumerable<Device> affectedDevices);

        Task WaitForDeviceConnectionAsync(Device device, ConnectionStatus statusBeforeOperation);
    }
}
