/*
 * Validates a camera's storage under the StorageValidation priority. The checks run in a fixed
 * order. Disk retrieval must have succeeded first. Then, if a storage is selected, it must report
 * ok, and a local device storage must also use ext4. Each failure returns a StorageError; passing,
 * or having no selection, returns a result without an error.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.Disks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Disks;

namespace CameraCompanion.Configuration.Validators.Private.Plugins
{
    internal class StorageValidator : IConfigurationValidatorPlugin
    {
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IDiskCache diskCache;

        public StorageValidator(ISelectedStorageService selectedStorageService,
                                IDiskCache diskCache)
        {
            this.selectedStorageService = selectedStorageService;
            this.diskCache = diskCache;
        }

        public async Task<ValidationResult> ValidateAsync(Camera camera)
        {
            camera.RequiresNotNull(nameof(camera));

            // This runs before the selection lookup. A failed disk retrieval is therefore reported
            // even for a camera that has no storage selected.
            var cameraDiskInfo = await diskCache.GetDiskInfoAsync(camera.SerialNumber);
            if (!cameraDiskInfo.SuccessfullyRetrievedDisks)
            {
                Log.Warn($"Validation failed since disks where not successfully retrieved for {camera}.");
                return new ValidationResult(
                    Priority.StorageValidation, 
                    new StorageError(camera));
            }

            var selectedStorage = await selectedStorageService.GetSelectedStorageAsync(camera.Id);
            // Having no storage selected is not an error for this validator.
            if (selectedStorage == null)
            {
                return new ValidationResult(Priority.StorageValidation);
            }

            if (!selectedStorage.IsOk)
            {
                Log.Warn($"Storage status {selectedStorage.StorageStatus}. Storage not ok for {camera}.");
                return new ValidationResult(
                    Priority.StorageValidation,
                    new StorageError(camera));
            }

            // Only LocalDeviceStorage has to use ext4. Other storage kinds pass on their status
            // alone.
            if (selectedStorage is LocalDeviceStorage &&
                selectedStorage.FileSystem != DiskFileSystem.Ext4)
            {
                Log.Warn($"Wrong file system for {camera}.");
                return new ValidationResult(
                    Priority.StorageValidation,
                    new StorageError(camera));
            }

            return new ValidationResult(Priority.StorageValidation);
        }
    }
}
