/*
 * Formats a camera's SD card as EXT4. The selected storage is fetched afresh rather than taken
 * from a cache. It acts only when that storage is a LocalDeviceStorage and the camera's device is
 * found, and otherwise it does nothing. The disk is unmounted if mounted, formatted, then mounted
 * again.
 */
using Axis.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Wrappers.Vapix.Disks;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.SDCard.Private
{
    internal class SDCardFormatter : ISDCardFormatter
    {
        private readonly ISelectedStorageService selectedStorageService;
        private readonly ICameraService cameraService;
        private readonly IDiskClientWrapper diskClientWrapper;

        public SDCardFormatter(
            IDiskClientWrapper diskClientWrapper,
            ISelectedStorageService selectedStorageService,
            ICameraService cameraService)
        {
            this.diskClientWrapper = diskClientWrapper;
            this.selectedStorageService = selectedStorageService;
            this.cameraService = cameraService;
        }

        public async Task FormatSDCardAsync(CameraId cameraId, CancellationToken ct)
        {
            var selectedStorage = await this.selectedStorageService.GetSelectedStorageAsync(cameraId);

            if(selectedStorage is LocalDeviceStorage && cameraService.TryGetDevice(cameraId, out var device))
            {
                // An unmounted disk goes straight to formatting.
                if (selectedStorage.IsMounted)
                {
                    await this.diskClientWrapper.UnmountDiskAsync(device, selectedStorage.VapixDiskId, ct);
                }

                await this.diskClientWrapper.FormatDiskAsync(device, selectedStorage.VapixDiskId, DiskFileSystem.EXT4, ct);
                
                // The disk is mounted after formatting whether or not it was mounted before.
                await this.diskClientWrapper.MountDiskAsync(device, selectedStorage.VapixDiskId, ct);
            }
        }
    }
}
