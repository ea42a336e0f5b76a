/*
 * Declares resolving a prepared SRV request into a result, cancellable by token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private {
    internal interface IRecordResolver {
        Task<SrvRecordResult> ResolveSrvRecordAsync(Request srvRequest, CancellationToken ct);
    }
}
