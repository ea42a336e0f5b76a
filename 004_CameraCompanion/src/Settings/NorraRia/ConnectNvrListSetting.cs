/*
 * Reports an empty device list and discards writes. DefaultValue and both Value getters return the
 * same empty list instance, and WriteSetting and SetSettingsService do nothing.
 */
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.Settings.Models;
using Common.Settings;
using Axis.Core.DependencyInjection;

namespace CameraCompanion.Settings.NorraRia
{
    [SingleInstance]
    internal class ConnectNvrListSetting : INonCameraDeviceListSetting
    {
        private readonly SerializableList<NonCameraDeviceSerializable> emptyList = new SerializableList<NonCameraDeviceSerializable>();

        public SerializableList<NonCameraDeviceSerializable> DefaultValue => emptyList;

        SerializableList<NonCameraDeviceSerializable> IReadWriteSetting<SerializableList<NonCameraDeviceSerializable>>.Value
        {
            get => emptyList;
            // Assigned values are dropped, so later reads still return the empty list.
            set { }
        }

        SerializableList<NonCameraDeviceSerializable> IReadSetting<SerializableList<NonCameraDeviceSerializable>>.Value => emptyList;

        public void WriteSetting()
        {
        }

        public void SetSettingsService(ISettingsService settingsService)
        {
        }
    }
}
