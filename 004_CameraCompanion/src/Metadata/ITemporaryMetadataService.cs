/*
 * Asynchronously creates a metadata thread for a device and returns it as an IDisposable handle.
 */
using System;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.Metadata
{
    public interface ITemporaryMetadataService
    {
        Task<IDisposable> CreateMetadataThreadAsync(Device device);
    }
}
