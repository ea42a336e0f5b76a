/*
 * Sorts a camera's firmware version into four outcomes, with Unknown as the enum's default value.
 */
namespace CameraCompanion.Cameras.AddCameras
{
    public enum FirmwareVersionStatus
    {
        Unknown,
        Supported,
        NotSupported,
        Unparsable
    }
}
