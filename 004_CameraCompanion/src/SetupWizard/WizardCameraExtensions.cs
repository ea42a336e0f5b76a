/*
 * Turns a wizard camera into an addable camera with a new id on every call. It copies the name,
 * connection info, video source index and original-site local address, and attaches the given
 * credentials.
 */
using System.Net;
using CameraCompanion.Cameras;

namespace CameraCompanion.SetupWizard
{
    public static class WizardCameraExtensions
    {
        public static AddableCamera ConvertToAddableCamera(this WizardCamera camera, NetworkCredential credentials)
        {
            var addableCamera = new AddableCamera(
                CameraId.NewId(),
                camera.Name,
                camera.ConnectionInfo,
                credentials,
                camera.VideoSourceIndex,
                camera.LocalAddressInOriginalSite);
            return addableCamera;
        }
    }
}
