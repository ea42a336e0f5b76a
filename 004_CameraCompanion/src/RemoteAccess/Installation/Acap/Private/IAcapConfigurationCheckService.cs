/*
 * Declares an internal cancellable check that answers, as a bool, whether a Device's Acap is
 * configured.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using Devices;

    internal interface IAcapConfigurationCheckService
    {
        Task<bool> IsAcapConfiguredAsync(Device device, CancellationToken ct);
    }
}
