/*
 * Tracks operation progress; NotStarted is the default zero value.
 */
namespace CameraCompanion.Configuration
{
    public enum OperationStatus
    {
        NotStarted,
        Ongoing,
        Completed,
    }
}
