/*
 * Sends a prepared request's bytes to a host through the TCP client and passes the raw response to
 * the record reader for parsing. Cancellation and streaming failures are logged and returned as
 * null rather than thrown, so callers must check for a null record. Any other exception type
 * propagates.
 */
#region

using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;


#endregion


namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class TcpRequestService : ITcpRequestService
    {
        private readonly ITcpTaskClient tcpTaskClient;
        private readonly IRecordDataReader recordDataReader;

        public TcpRequestService(ITcpTaskClient tcpTaskClient, IRecordDataReader recordDataReader)
        {
            this.tcpTaskClient = tcpTaskClient;
            this.recordDataReader = recordDataReader;
        }

        public async Task<SrvRecord> MakeSrvRecordRequestAsync(Request request, string hostName, CancellationToken ct)
        {
            // Validation runs before the try block, so anything it throws is not caught by the
            // handlers below.
            Parameter.RequiresNotNull(request);
            Parameter.RequiresNotNullOrWhiteSpace(hostName);

            try
            {
                var responseDataDataStream = await tcpTaskClient.WriteAndReadAsync(hostName, request.RequestData, ct);
                return recordDataReader.ParseData(responseDataDataStream);
            }
            catch (OperationCanceledException)
            {
                // This handler also catches TaskCanceledException, which derives from
                // OperationCanceledException.
                Log.Info("SRV record request over TCP was canceled.");
                return null;
            }
            catch (DataStreamingException ex)
            {
                Log.Warn("SRV record request resulted in streaming exception: {0}.", ex);
                return null;
            }
        }
    }
}
