/*
 * Status with no data, used for normal, stopped and waiting states.
 */
namespace CameraCompanion.Media.Status.Private
{
    internal class EmptyStatus : CameraStatusBase
    {
        public EmptyStatus()
        {
        }
    }
}
