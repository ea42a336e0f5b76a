/*
 * Declares one asynchronous call that requests an ACAP backup for a device, takes a cancellation
 * token and reports an AcapBackupRequestResult.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    internal interface IAcapBackupService
    {
        Task<AcapBackupRequestResult> RequestBackupAsync(Device device, CancellationToken ct);
    }
}
