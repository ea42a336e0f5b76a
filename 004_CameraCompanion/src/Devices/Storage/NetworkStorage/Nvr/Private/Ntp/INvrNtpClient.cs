/*
 * Contract for writing and reading the NTP server address of an NVR, both cancellable.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ntp
{
    internal interface INvrNtpClient
    {
        Task SetNtpServerAsync(Device device, string ntpAddress, CancellationToken ct);

        Task<string> GetNtpServerAsync(Device device, CancellationToken ct);
    }
}
