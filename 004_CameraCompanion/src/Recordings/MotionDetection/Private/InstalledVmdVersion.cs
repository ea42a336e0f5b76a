/*
 * Installed motion detection versions, None through Vmd4, as passed to the upgrade service.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal enum InstalledVmdVersion
    {
        None,
        Vmd1,
        Vmd2,
        Vmd3,
        Vmd4
    }
}
