/*
 * Declares an internal generator that produces a RemotePassword synchronously and without
 * arguments.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security
{
    internal interface IPasswordGenerator
    {
        RemotePassword GeneratePassword();
    }
}
