namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    using System.Threading.Tasks;

    /// <summary>
    /// The content shown in the firmware upgrade dialog; the dialog's upgrade button runs it.
    /// </summary>
    internal interface IUpgradeContentViewModel
    {
        bool CanUpgrade { get; }

        Task UpgradeDevicesAsync();
    }
}
