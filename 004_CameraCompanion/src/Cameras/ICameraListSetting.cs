using Common.Settings;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraList</c>.
    /// </summary>
    internal interface ICameraListSetting : IReadWriteSetting<SerializableList<CameraSerializable>>
    {
    }
}
