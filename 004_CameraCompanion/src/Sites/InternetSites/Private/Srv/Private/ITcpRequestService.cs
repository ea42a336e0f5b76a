/*
 * Declares sending an SRV request over TCP and returning the record for the host.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private {
    internal interface ITcpRequestService {
        Task<SrvRecord> MakeSrvRecordRequestAsync(Request request, string hostName, CancellationToken ct);
    }
}
