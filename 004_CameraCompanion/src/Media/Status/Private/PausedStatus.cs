/*
 * Status set when the video control reports the Paused state.
 */
namespace CameraCompanion.Media.Status.Private
{
    internal class PausedStatus : CameraStatusBase
    {
        public PausedStatus()
        {
        }
    }
}
