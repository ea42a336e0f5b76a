using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    /// <summary>
    /// A place on an SD card that a dragged camera can be dropped on.
    /// </summary>
    internal interface ISDCardSlot
    {
        string DiskId { get; }

        void AssociateCamera(CameraId cameraId);
    }
}
