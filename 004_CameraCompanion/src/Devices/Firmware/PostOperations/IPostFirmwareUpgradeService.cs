using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Firmware.PostOperations
{
    /// <summary>
    /// The members of PostFirmwareUpgradeService that its callers use.
    /// </summary>
    internal interface IPostFirmwareUpgradeService
    {
        Task ExecuteAsync(Device device, DeviceExecutionTriggers triggers);

        Task ExecuteAsync(Device nvrDevice, NvrExecutionTrigger trigger);
    }
}
