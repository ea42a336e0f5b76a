/*
 * Declares an async, cancellable DNS SRV record lookup for a host name.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private.Srv {
    internal interface ISrvRecordService {
        Task<SrvRecordResult> GetSrvRecordAsync(string hostName, CancellationToken ct);
    }
}
