/*
 * Builds the AcapInstallInfo for a device asynchronously; IAcapService.UploadAcapAsync accepts
 * that type.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Applications
{
    internal interface IAcapInfoBuilder
    {
        Task<AcapInstallInfo> BuildAsync(Device device, CancellationToken ct);
    }
}
