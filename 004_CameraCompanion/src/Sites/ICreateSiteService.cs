/*
 * Declares creating a site in one async call from its name, password, addable cameras and
 * non-camera devices.
 */
using CameraCompanion.Cameras;
using CameraCompanion.NonCameraDevices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Sites {
    public interface ICreateSiteService {
        Task CreateSiteAsync(string siteName, string password, IEnumerable<AddableCamera> cameras, IEnumerable<NonCameraDevice> nonCameraDevices);
    }
}
