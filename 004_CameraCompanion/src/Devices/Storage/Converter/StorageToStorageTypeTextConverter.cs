/*
 * Maps the storage bound to a camera to a localized storage type label: no storage, SD card,
 * network share, or the recorder text that StreamStorage and a NetworkDeviceStorage marked as
 * companion recorder share.
 */
using CameraCompanion.Common.UI.Converters;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Properties;

using System;
using System.Globalization;
using System.Windows.Data;

namespace CameraCompanion.Devices.Storage.Converter
{
    public class StorageToStorageTypeTextConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var storage = value as IStorage;
            if (storage is null)
            {
                return Resources.CameraConfiguration_NoStorageLocation;
            }

            if (storage is LocalDeviceStorage _)
            {
                return Resources.CameraConfiguration_StorageSD;
            }

            if (storage is NetworkDeviceStorage nds)
            {
                if (!nds.IsCompanionRecorder)
                {
                    return Resources.CameraConfiguration_StorageNetworkShare;
                }

                return Resources.Storage_ObbeVia_Recorder;
            }

            if (storage is StreamStorage _)
            {
                return Resources.Storage_ObbeVia_Recorder;
            }

            // Any other IStorage type returns Binding.DoNothing, which leaves the bound target's
            // current value unchanged instead of showing a label.
            return Binding.DoNothing;
        }
    }
}
