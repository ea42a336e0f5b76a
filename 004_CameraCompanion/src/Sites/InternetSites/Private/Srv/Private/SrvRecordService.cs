/*
 * Serves as the entry point for SRV lookups. It checks the host name, has the request builder
 * encode the query, and returns the resolver's task for it with the caller's token unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class SrvRecordService : ISrvRecordService
    {
        private readonly IRequestBuilder requestBuilder;
        private readonly IRecordResolver recordResolver;

        public SrvRecordService(IRequestBuilder requestBuilder, IRecordResolver recordResolver)
        {
            this.requestBuilder = requestBuilder;
            this.recordResolver = recordResolver;
        }

        public Task<SrvRecordResult> GetSrvRecordAsync(string hostName, CancellationToken ct)
        {
            // An empty or whitespace name is rejected here, before any request is built.
            Parameter.RequiresNotNullOrWhiteSpace(hostName);

            var request = requestBuilder.GetSrvRequest(hostName);
            return recordResolver.ResolveSrvRecordAsync(request, ct);
        }
    }
}
