using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private
{
    /// <summary>
    /// Lets a camera (a wizard camera or a site camera's device) try a share: whether it reaches, mounts and writes to it.
    /// </summary>
    internal interface INetworkShareTester
    {
        Task<NetworkShareStatus> TestShareAsync(NetworkShareInfo networkShare, Device camera, CancellationToken ct);
    }
}
