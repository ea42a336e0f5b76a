/*
 * Deletes the storage device entries that NVRs hold for a camera. ShouldExecuteAsync runs the step
 * when the camera's selected storage is a StreamStorage. It also runs it when the storage is a
 * NetworkDeviceStorage flagged as a companion recorder and RemoveRecordings is set. ExecuteAsync
 * collects every NVR whose cached storage list has an entry whose MacAddress equals the camera's
 * serial number, and logs it when that count is not exactly one. It then deletes the entry from
 * all matches concurrently, so per-NVR results are only logged and the step returns true.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using CameraCompanion.Cameras;
    using CameraCompanion.Configuration.Caching.Nvr;
    using CameraCompanion.Configuration.Operations.RemoveCameras;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Nvr;
    using CameraCompanion.Devices.Storage;
    using CameraCompanion.Devices.Storage.Nvr;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

    /// <summary>
    /// A remover class that removes NVR storage device related to the camera.
    /// </summary>
    internal class NvrStorageDeviceRemover : IRemoveCameraOperation
    {
        private readonly INvrStorageService nvrStorageService;

        private readonly INvrDevicesCache nvrDevicesCache;

        private readonly ISelectedStorageService selectedStorageService;

        private readonly INvrService nvrService;

        /// <summary>
        /// Initializes a new instance of the <see cref="NvrStorageDeviceRemover"/> class.
        /// </summary>
        /// <param name="nvrStorageService">The NVR storage service.</param>
        /// <param name="nvrDevicesCache">The NVR devices cache.</param>
        /// <param name="selectedStorageService">The selected storage service.</param>
        /// <param name="nvrService">The NVR service.</param>
        public NvrStorageDeviceRemover(
            INvrStorageService nvrStorageService,
            INvrDevicesCache nvrDevicesCache,
            ISelectedStorageService selectedStorageService,
            INvrService nvrService)
        {
            this.nvrStorageService = nvrStorageService;
            this.nvrDevicesCache = nvrDevicesCache;
            this.selectedStorageService = selectedStorageService;
            this.nvrService = nvrService;
        }

        /// <inheritdoc />
        public OperationOrder OperationOrder => OperationOrder.RemoveNvrStorageDevice;

        /// <inheritdoc />
        public async Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(options, nameof(options));

            var storage = await this.selectedStorageService.GetSelectedStorageAsync(camera.Id);
            var network = storage as NetworkDeviceStorage;

            // && binds tighter than ||, so a StreamStorage alone is enough. A companion-recorder
            // network storage with RemoveRecordings false gives false, and any other storage type
            // makes network null, which also gives false.
            return storage is StreamStorage || network != null && network.IsCompanionRecorder &&
                   options.RemoveRecordings;
        }

        /// <inheritdoc />
        public async Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(options, nameof(options));
            Log.Info($"Removing NVR storage device for camera {camera}");

            var nvrs = await this.GetNvrDevicesAsync(camera.SerialNumber);
            // Zero or several matches are only logged and removal goes on with whatever was found.
            // With zero matches, WhenAll completes at once.
            if (nvrs.Count != 1)
            {
                Log.Info($"Unexpected count ({nvrs.Count}) of storage device found for camera {camera}");
            }

            // Deletions run concurrently and each one logs its own VapixException or NvrException,
            // so those two types do not fault the combined task.
            await Task.WhenAll(nvrs.Select(nvr => this.DeleteStorageDeviceAsync(nvr, camera.SerialNumber)));
            return true;
        }

        private async Task<IList<Device>> GetNvrDevicesAsync(string serialNumber)
        {
            var nvrs = new List<Device>();

            // Each NVR's storage list is read from the cache one after another, not in parallel.
            foreach (var nvrDevice in this.nvrService.Devices)
            {
                var nvrListedStorages = await this.nvrDevicesCache.GetAsync(nvrDevice.SerialNumber);
                // A storage entry matches when its MacAddress equals the camera's serial number.
                if (nvrListedStorages.Contains(d => d.MacAddress == serialNumber))
                {
                    nvrs.Add(nvrDevice);
                }
            }

            return nvrs.ToList();
        }

        /// <summary>
        /// Passes CancellationToken.None, so the token given to ExecuteAsync does not stop these
        /// deletions.
        /// </summary>
        private async Task DeleteStorageDeviceAsync(Device nvrDevice, string serialNumber)
        {
            try
            {
                // A false result means the NVR did not remove the entry, and that is logged as a
                // warning rather than thrown.
                if (!await this.nvrStorageService.DeleteStorageDeviceAsync(nvrDevice, serialNumber, CancellationToken.None))
                {
                    Log.Warn($"Could not remove storage device for {serialNumber} from NVR {nvrDevice}.");
                }
                else
                {
                    Log.Debug($"Storage device removed for device {serialNumber} from NVR {nvrDevice}.");
                }
            }
            catch (VapixException e)
            {
                // These two exception types are logged and swallowed. Any other exception type
                // propagates through WhenAll to ExecuteAsync.
                Log.Warn($"Failed to remove storage device {serialNumber} from NVR {nvrDevice}. {e}.");
            }
            catch (NvrException e)
            {
                Log.Warn($"Failed to remove storage device {serialNumber} from NVR {nvrDevice}. {e}.");
            }
        }
    }
}
