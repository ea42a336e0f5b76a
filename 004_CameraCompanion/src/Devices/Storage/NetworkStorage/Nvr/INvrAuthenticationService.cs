/*
 * Contract for checking whether NVR credentials are accepted, either for a known device or for
 * connection details with an explicit credential.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
  public interface INvrAuthenticationService
  {
    Task<bool> IsAuthenticationValidAsync(Device device, CancellationToken ct);

    Task<bool> IsAuthenticationValidAsync(
      ConnectionInfo connectionInfo,
      NetworkCredential credential, CancellationToken ct);
  }
}
