namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas
{
    /// <summary>
    /// The outcome of contacting a NAS with a set of credentials.
    /// </summary>
    internal enum NasCommunicationResult
    {
        Ok,
        AuthenticationError,
        CommunicationError,
        ProtocolError,
        ObjectNotFoundError
    }
}
