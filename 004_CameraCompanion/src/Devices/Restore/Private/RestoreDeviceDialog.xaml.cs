namespace CameraCompanion.Devices.Restore.Private
{
    /// <summary>
    /// Asks whether to restore the selected device; the view model decides what is restored.
    /// </summary>
    internal partial class RestoreDeviceDialog
    {
        public RestoreDeviceDialog()
        {
            InitializeComponent();
        }
    }
}
