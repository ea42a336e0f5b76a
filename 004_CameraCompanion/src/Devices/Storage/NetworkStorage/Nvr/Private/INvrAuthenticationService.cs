/*
 * Declares two ways to check whether an NVR accepts a set of credentials: one from an existing
 * device, the other from connection details plus an explicit credential.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal interface INvrAuthenticationService
    {
        Task<bool> IsAuthenticationValidAsync(Device device, CancellationToken ct);
        
        Task<bool> IsAuthenticationValidAsync(ConnectionInfo connectionInfo, System.Net.NetworkCredential credential, CancellationToken ct);
    }
}
