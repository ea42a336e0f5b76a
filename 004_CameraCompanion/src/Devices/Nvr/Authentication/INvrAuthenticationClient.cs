using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Nvr.Authentication
{
    /// <summary>
    /// Checks a recorder's credentials; a failed check surfaces as an exception.
    /// </summary>
    internal interface INvrAuthenticationClient
    {
        Task CheckAuthenticationAsync(Device device, CancellationToken ct);

        Task CheckAuthenticationAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);
    }
}
