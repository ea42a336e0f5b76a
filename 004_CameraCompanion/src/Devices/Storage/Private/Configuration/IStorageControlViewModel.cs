namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    /// <summary>
    /// One storage panel of the storage dialog (SD card, network share, recorder stream storage).
    /// </summary>
    internal interface IStorageControlViewModel
    {
        string DisplayText { get; }

        bool IsConfigurationOk { get; }

        /// <summary>
        /// Applies the panel's choice; false when the user declined and the dialog stays open.
        /// </summary>
        bool FinishStorageConfiguration();

        /// <summary>
        /// True when the camera records to this panel's storage now.
        /// </summary>
        bool IsStorageUsed();
    }
}
