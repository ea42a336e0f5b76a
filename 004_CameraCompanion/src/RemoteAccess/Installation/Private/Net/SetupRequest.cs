namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    /// <summary>
    /// One request of the one-time setup protocol: its type and its text.
    /// </summary>
    internal class SetupRequest : ISetupRequest
    {
        public SetupRequest(RemoteAccessRequestType requestType, string message)
        {
            RequestType = requestType;
            Message = message ?? string.Empty;
        }

        public RemoteAccessRequestType RequestType { get; }

        public string Message { get; }
    }
}
