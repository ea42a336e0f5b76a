namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas
{
    /// <summary>
    /// The outcome of the wizard's automatic configuration of a NAS.
    /// </summary>
    internal class ConfigureNasResult
    {
        public ConfigureNasResult(NasCommunicationResult nasCommunicationResult)
        {
            NasCommunicationResult = nasCommunicationResult;
        }

        public NasCommunicationResult NasCommunicationResult { get; }
    }
}
