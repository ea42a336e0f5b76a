/*
 * Lists the kinds of setup request with fixed integer values; no member has the value 6.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    internal enum RemoteAccessRequestType
    {
        PublicKey = 1,

        Signature = 2,

        SetAddress = 3,

        SetDeviceCredentials = 4,

        SetSalt = 5,

        SetParameter = 7
    }
}
