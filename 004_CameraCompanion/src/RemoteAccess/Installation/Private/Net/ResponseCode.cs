/*
 * Lists the two response outcomes, with Success as zero and thus also the enum's default value.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    internal enum ResponseCode
    {
        Success = 0,

        Error = 1
    }
}
