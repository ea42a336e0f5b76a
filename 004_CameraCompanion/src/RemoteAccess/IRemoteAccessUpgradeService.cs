using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess
{
    /// <summary>
    /// Brings the remote access application of cameras (ACAP) and recorders (add-on) up to the
    /// bundled version.
    /// </summary>
    internal interface IRemoteAccessUpgradeService
    {
        Task<RemoteAccessUpgradeResult> UpgradeRemoteAccessApplicationAsync(IEnumerable<Device> devices, CancellationToken ct);
    }
}
