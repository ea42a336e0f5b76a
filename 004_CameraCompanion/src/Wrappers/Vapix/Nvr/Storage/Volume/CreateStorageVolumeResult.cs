/*
 * Immutable result of creating a storage volume, pairing a success flag with the new volume's
 * identifier.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume
{
    public class CreateStorageVolumeResult
    {
        public CreateStorageVolumeResult(bool success, string storageId)
        {
            // A non-blank identifier is required even when success is false.
            Parameter.RequiresNotNullOrWhiteSpace(storageId);

            Success = success;
            StorageId = storageId;
        }

        public bool Success { get; }

        /// <summary>
        /// Name (id) of the created storage volume.
        /// </summary>
        public string StorageId { get; }
    }
}
