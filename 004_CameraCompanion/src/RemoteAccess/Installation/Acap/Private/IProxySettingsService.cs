/*
 * Declares one internal cancellable operation that applies proxy settings to a Device's Acap and
 * returns no result.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using Devices;

    internal interface IProxySettingsService
    {
        Task SetAcapProxySettingsAsync(Device device, CancellationToken ct);
    }
}
