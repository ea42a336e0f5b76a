/*
 * Status set by ReportNoStreamingAllowed; it carries no data of its own.
 */
namespace CameraCompanion.Media.Status.Private
{
    internal class NoStreamingAllowedStatus : CameraStatusBase
    {
        public NoStreamingAllowedStatus()
        {
        }
    }
}
