/*
 * Storage held on an NVR rather than on the camera. It uses the diskless base constructor with
 * status StreamStorage, so health flags read as healthy.
 */
using CameraCompanion.Configuration.ConfigurationTasks;
using Axis.Core.Contracts;
using Axis.Vapix.Disks;

namespace CameraCompanion.Devices.Storage;

internal class StreamStorage : StorageBase
{
    public StreamStorage(
        string nvrSerial,
        string storageId,
        long freeSizeInKb,
        long totalSizeInKb,
        int maxAge,
        bool isConnected
    )
        : base(freeSizeInKb, totalSizeInKb, maxAge, storageId, isConnected, StorageStatus.StreamStorage)
    {
        Parameter.RequiresNotNull(nvrSerial);
        Parameter.RequiresNotNull(storageId);

        NvrSerial = nvrSerial;
        StorageId = storageId;
    }

    public string NvrSerial { get; }

    public string StorageId { get; }
}
