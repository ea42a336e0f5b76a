using CameraCompanion.Settings.Models;
using Common.Settings;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// The site's stored camera list.
    /// </summary>
    public interface ICameraListSetting : IReadWriteSetting<SerializableList<CameraSerializable>>
    {
    }
}
