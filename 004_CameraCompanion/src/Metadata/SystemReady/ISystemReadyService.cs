using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Metadata.SystemReady
{
    /// <summary>
    /// Waits until a device reports that it is ready for use.
    /// </summary>
    public interface ISystemReadyService
    {
        /// <summary>
        /// Waits for the systemready endpoint to return true, or times out after a provided time span
        /// </summary>
        /// <param name="device">The device to check</param>
        /// <param name="ct">Cancellation token from the caller, this is combined with the endpoint timeout</param>
        /// <returns>True if systemready was received, false otherwise</returns>
        Task<bool> WaitAsync(Device device, ProductType productType, CancellationToken ct);
    }
}
