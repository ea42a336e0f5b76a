/*
 * Contract for adding cameras, either on their own or asynchronously together with an update of
 * the internet site.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras
{
    public interface IAddCameraService
    {
        void AddCameras(IEnumerable<AddableCamera> cameras);
        Task AddCamerasAndUpdateInternetSiteAsync(IEnumerable<AddableCamera> cameras);
    }
}
