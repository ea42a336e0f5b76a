/*
 * Resolves model information by serial number, either one at a time or as a batch returned as a
 * read-only collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.ProductInfo
{
    public interface IDeviceModelService
    {
        Task<ReadOnlyCollection<DeviceModelInfo>> GetModelInfoAsync(IReadOnlyList<string> serialNumbers);
        Task<DeviceModelInfo> GetModelInfoAsync(string serialNumber);
    }
}
