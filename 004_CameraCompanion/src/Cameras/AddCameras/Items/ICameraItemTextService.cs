/*
 * Builds display text for camera items. The tooltip comes from address, port, serial and model,
 * and the name from the view area or internet info; both texts also take the source index and
 * count.
 */
using CameraCompanion.Cameras.AddCameras.OtherSites;

namespace CameraCompanion.Cameras.AddCameras.Items
{
    internal interface ICameraItemTextService
    {
        string GetToolTipText(string address, uint port, string serialNumber, string modelName, uint videoSourceIndex, int videoSourceCount);

        string GetNameText(string viewAreaName, InternetCameraInfo internetCameraInfo, uint videoSourceIndex, int videoSourceCount, string serialNumber);
    }
}
