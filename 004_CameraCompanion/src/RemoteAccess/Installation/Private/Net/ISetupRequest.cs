/*
 * Declares the internal shape of a setup request: a RemoteAccessRequestType plus a string message.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    internal interface ISetupRequest
    {
        RemoteAccessRequestType RequestType { get; }

        string Message { get; }
    }
}
