/*
 * Which motion detection variant a device has, with None when absent.
 */
namespace CameraCompanion.Recordings.MotionDetection
{
    public enum InstalledVmd
    {
        None,
        Lite,
        Vmd2,
        Vmd3,
        Vmd4
    }
}
