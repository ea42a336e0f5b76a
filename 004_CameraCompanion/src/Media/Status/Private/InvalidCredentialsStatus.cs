/*
 * Status set when the camera or streaming session reports invalid credentials.
 */
namespace CameraCompanion.Media.Status.Private
{
    internal class InvalidCredentialsStatus : CameraStatusBase
    {
        public InvalidCredentialsStatus()
        {
        }
    }
}
