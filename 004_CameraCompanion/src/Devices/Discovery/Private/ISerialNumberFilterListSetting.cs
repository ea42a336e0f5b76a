using Common.Settings;

namespace CameraCompanion.Devices.Discovery.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.SerialNumberFilterListSetting</c>.
    /// </summary>
    internal interface ISerialNumberFilterListSetting : IReadWriteSetting<SerializableList<string>>
    {
    }
}
