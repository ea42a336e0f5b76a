using CameraCompanion.Devices.Applications;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    /// <summary>
    /// Installs, starts, stops and removes the VMD 3 application (what VmdApplicationService routes to it).
    /// </summary>
    internal interface IVmd3ApplicationService : ICameraApplicationService
    {
    }
}
