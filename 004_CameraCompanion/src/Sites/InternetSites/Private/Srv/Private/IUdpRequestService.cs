/*
 * Declares sending an SRV request over UDP and returning the record for the host.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private {
    internal interface IUdpRequestService {
        Task<SrvRecord> MakeSrvRecordRequestAsync(Request request, string hostName, CancellationToken ct);
    }
}
