/*
 * Finds the storage that cameras use. It groups cameras by IStorage for a serial number, returns
 * one IStorage for a camera id, and tries to return the Disk for a camera.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.Disks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage
{
    internal interface ISelectedStorageService
    {
        Task<Dictionary<IStorage, IEnumerable<Camera>>> GetSelectedStoragesAsync(string serialNumber);
        Task<IStorage> GetSelectedStorageAsync(CameraId cameraId);
        Task<Disk> TryGetSelectedDiskAsync(Camera camera);
    }
}
