/*
 * Builds a StreamStorageInfo for one camera from a selected recorder, its name and an optional
 * retention in days.
 */
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;

namespace CameraCompanion.Devices.Storage
{
    public interface IStreamStorageFactory
    {
        StreamStorageInfo Create(SelectableNvr wizardNvr, string nvrName, string cameraSerialNumber, int? retentionTimeInDays);
    }
}
