/*
 * Fetches FirmwareInfo for a product by name, authenticating with OAuth token credentials;
 * cancellable.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.FirmwareLegacy;
using Axis.Web.OAuth;

namespace CameraCompanion.Devices.Firmware.Private
{
    internal interface ILatestFirmwareRetriever
    {
        Task<FirmwareInfo> GetLatestFirmwareInfoAsync(string productName, TokenCredentials credentials, CancellationToken ct);
    }
}
