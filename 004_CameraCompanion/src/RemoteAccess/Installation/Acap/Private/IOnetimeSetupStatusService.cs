/*
 * Declares two internal cancellable bool queries on a Device's Acap: whether it is ready for
 * one-time setup, and whether it still waits to be configured.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using Devices;

    internal interface IOnetimeSetupStatusService
    {
        Task<bool> IsAcapReadyForOneTimeSetupAsync(
            Device device,
            CancellationToken ct);

        Task<bool> IsAcapWaitingToBeConfiguredAsync(
            Device device,
            CancellationToken ct);
    }
}
