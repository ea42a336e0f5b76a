// Stand-in for the maker's Axis.Web library: the cloud service that reports a device's remote access
// application version. This machine has no such service, so the call fails as an unreachable web
// service (callers treat that as an unknown version).
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.DeviceSignalChannel;
using Axis.Web.OAuth;

namespace Axis.Web.Data
{
    public class RemoteAccessAcapVersionService : IRemoteAccessAcapVersionService
    {
        public Task<Version> GetVersionAsync(DeviceSerialNumber serialNumber, X509Certificate2 certificate, TokenCredentials credentials, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            throw new AxisWebException("The remote access version service is not reachable from this machine.");
        }
    }
}
