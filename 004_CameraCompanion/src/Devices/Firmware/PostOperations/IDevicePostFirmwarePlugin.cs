using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.PostOperations
{
    /// <summary>
    /// A step run on a device after its firmware was upgraded.
    /// </summary>
    internal interface IDevicePostFirmwarePlugin
    {
        PostFirmwarePluginPriority Priority { get; }

        Task ExecuteAsync(Device device, DeviceExecutionTriggers triggers);

        bool IsValidTriggerForExecution(DeviceExecutionTriggers triggers);
    }

    /// <summary>
    /// A step run on a recorder after its firmware was upgraded.
    /// </summary>
    internal interface INvrPostFirmwarePlugin
    {
        Task ExecuteAsync(Device device);

        bool CanExecute(NvrExecutionTrigger trigger);
    }
}
