// Stand-in for the maker's Axis.RemoteAccess library: asks a remote device's add-on, through the
// cloud, to make a backup.
using System.Threading;
using System.Threading.Tasks;

namespace Axis.RemoteAccess.Backup
{
    public interface IRemoteAccessBackupService
    {
        Task<bool> BackupRequestAsync(string serialNumber, CancellationToken ct);
    }
}
