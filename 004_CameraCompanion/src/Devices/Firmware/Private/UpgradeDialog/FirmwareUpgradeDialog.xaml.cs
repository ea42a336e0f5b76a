namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    /// <summary>
    /// The firmware upgrade dialog; its content is the view of FirmwareUpgradeDialogViewModel.UpgradeContentViewModel.
    /// </summary>
    internal partial class FirmwareUpgradeDialog
    {
        public FirmwareUpgradeDialog()
        {
            InitializeComponent();
        }
    }
}
