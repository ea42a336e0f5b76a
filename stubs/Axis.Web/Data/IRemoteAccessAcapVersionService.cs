// Stand-in for the maker's Axis.Web library: asks the maker's cloud which remote access application
// version a device runs.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.DeviceSignalChannel;
using Axis.Web.OAuth;

namespace Axis.Web.Data
{
    public interface IRemoteAccessAcapVersionService
    {
        Task<Version> GetVersionAsync(DeviceSerialNumber serialNumber, X509Certificate2 certificate, TokenCredentials credentials, CancellationToken ct);
    }
}
