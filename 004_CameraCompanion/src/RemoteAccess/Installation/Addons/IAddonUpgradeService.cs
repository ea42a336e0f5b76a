/*
 * Declares an internal cancellable addon upgrade on a Device that reports its outcome as an
 * ApplicationUpgradeStatus.
 */
namespace CameraCompanion.RemoteAccess.Installation.Addons
{
    using System.Threading;
    using System.Threading.Tasks;

    using Devices;

    internal interface IAddonUpgradeService
    {
        Task<ApplicationUpgradeStatus> UpgradeAddonAsync(Device device, CancellationToken ct);
    }
}
