using System;

namespace CameraCompanion.Devices.Firmware.PostOperations
{
    /// <summary>
    /// Why post-firmware steps run on a device; a plugin says for which of these it runs.
    /// </summary>
    [Flags]
    public enum DeviceExecutionTriggers
    {
        None = 0,
        DeviceUpgraded = 1,
        WizardDeviceUpgraded = 2,
        NvrUpgraded = 4,
        NvrDialogUpgraded = 8,
    }

    /// <summary>
    /// Why post-firmware steps run on a recorder.
    /// </summary>
    public enum NvrExecutionTrigger
    {
        NvrDialogUpgraded,
        NvrWizardUpgraded,
    }

    /// <summary>
    /// Order of the device plugins: they run in ascending order, Top first.
    /// </summary>
    public enum PostFirmwarePluginPriority
    {
        Top,
        Low,
    }
}
