/*
 * Immutable result of creating a storage volume: a success flag and a storage id. The constructor
 * rejects a blank id even when success is false.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
    using Axis.Core.Contracts;

    public class CreateStorageVolumeResult
    {
        public CreateStorageVolumeResult(bool success, string storageId)
        {
            Parameter.RequiresNotNullOrWhiteSpace(storageId, nameof(storageId));

            Success = success;
            StorageId = storageId;
        }

        public bool Success { get; }
        public string StorageId { get; }
    }

}
