namespace CameraCompanion.Recordings.MotionDetection
{
    /// <summary>
    /// A motion detection configuration of any VMD generation, as the configuration dialogs hand it
    /// on to the service that writes it.
    /// </summary>
    public interface IVmdConfiguration
    {
    }
}
