using CameraCompanion.Settings.Models;
using Common.Settings;

namespace CameraCompanion.NonCameraDevices.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.NonCameraDeviceList</c>: the site's non-camera devices.
    /// </summary>
    internal interface INonCameraDeviceListSetting : IReadWriteSetting<SerializableList<NonCameraDeviceSerializable>>
    {
    }
}
