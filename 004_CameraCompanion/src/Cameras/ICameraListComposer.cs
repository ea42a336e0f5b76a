using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.InternetSites.Models;
using CameraCompanion.Sites.InternetSites;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Cameras.Private.CameraListComposer"/> that its callers use.
    /// </summary>
    public interface ICameraListComposer
    {
        IList<Camera> ComposeCameraList(IEnumerable<StoredCamera> rawCameras);

        IList<Task<StoredCamera>> DecomposeCameraList(IEnumerable<Camera> cameras);

        IList<StoredCamera> DecomposeCameraList(IEnumerable<AddableCamera> cameras);

        Camera ComposeCamera(StoredCamera rawCamera);
    }
}
