namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Automatic
{
    /// <summary>
    /// State of the automatic NAS configuration as last reported by the NAS.
    /// </summary>
    internal enum NasAutomaticConfigurationStatus
    {
        Unknown,
        Ok,
        AuthenticationError,
        CommunicationError
    }
}
