/*
 * Creates a config control view-model for a given motion detection configuration.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal interface IVmdConfigControlViewModelProvider
    {
        IVmdConfigControlViewModel Provide(IVmdConfiguration vmdConfiguration);
    }
}
