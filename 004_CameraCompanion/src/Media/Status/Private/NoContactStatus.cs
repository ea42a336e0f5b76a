/*
 * Status set when the camera or streaming session has no contact.
 */
namespace CameraCompanion.Media.Status.Private
{
    internal class NoContactStatus : CameraStatusBase
    {
        public NoContactStatus()
        {
        }
    }
}
