using CameraCompanion.Settings.Models;
using Common.Settings;

namespace CameraCompanion.NonCameraDevices.Private
{
    /// <summary>
    /// The stored non-camera devices of the current site (NonCameraDeviceList; ConnectNvrListSetting for cloud sites).
    /// </summary>
    internal interface INonCameraDeviceListSetting : IReadWriteSetting<SerializableList<NonCameraDeviceSerializable>>
    {
    }
}
