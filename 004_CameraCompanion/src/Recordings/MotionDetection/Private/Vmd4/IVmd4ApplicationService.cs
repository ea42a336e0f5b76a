using CameraCompanion.Devices.Applications;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd4
{
    /// <summary>
    /// Installs, starts, stops and removes the VMD 4 application (what VmdApplicationService routes to it).
    /// </summary>
    internal interface IVmd4ApplicationService : ICameraApplicationService
    {
    }
}
