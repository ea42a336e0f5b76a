/*
 * Holds a writable list of serial numbers used by device discovery. It starts as an empty
 * SerializableList.
 */
using CameraCompanion.Devices.Discovery.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class SerialNumberFilterListSetting : ApplicationSetting<SerializableList<string>>, ISerialNumberFilterListSetting
    {
        public SerialNumberFilterListSetting()
            : base(new SerializableList<string>())
        {
        }
    }
}
