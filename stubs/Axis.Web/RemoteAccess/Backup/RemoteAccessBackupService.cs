// Stand-in for the maker's Axis.RemoteAccess library: the cloud relay that carries a backup request to
// a remote device. This machine has no such relay, so a remote request is answered as not made
// (local devices take the request over their own TLS port instead).
using System.Threading;
using System.Threading.Tasks;

namespace Axis.RemoteAccess.Backup
{
    public class RemoteAccessBackupService : IRemoteAccessBackupService
    {
        public Task<bool> BackupRequestAsync(string serialNumber, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            return Task.FromResult(false);
        }
    }
}
