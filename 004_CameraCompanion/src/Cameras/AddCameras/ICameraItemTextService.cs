/*
 * Defines how a camera item gets its tooltip and display name from its address, identity and
 * video-source position.
 */
using CameraCompanion.Cameras.AddCameras.OtherSites;

namespace CameraCompanion.Cameras.AddCameras
{
    public interface ICameraItemTextService
    {
        string GetToolTipText(string address, int port, string serialNumber, string modelName, uint videoSourceIndex, int videoSourceCount);

        string GetNameText(string? viewAreaName, InternetCameraInfo? internetCameraInfo, uint videoSourceIndex, int videoSourceCount, string serialNumber);
    }
}
