/*
 * Checks, asynchronously and cancellably, whether authentication is valid for a serial number.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Credentials
{
    public interface IAuthenticationService
    {
        Task<bool> IsAuthenticationValidAsync(string serial, CancellationToken ct);
    }
}
