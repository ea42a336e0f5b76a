/*
 * Sends a prepared request's bytes to a host through the UDP client and passes the raw response to
 * the record reader for parsing. Cancellation and streaming failures are logged and returned as
 * null instead of thrown, so callers must handle a null record. Any other exception type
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
    internal class UdpRequestService : IUdpRequestService
    {
        private readonly IUdpTaskClient udpTaskClient;
        private readonly IRecordDataReader recordDataReader;

        public UdpRequestService(IUdpTaskClient udpTaskClient, IRecordDataReader recordDataReader)
        {
            this.udpTaskClient = udpTaskClient;
            this.recordDataReader = recordDataReader;
        }

        public async Task<SrvRecord> MakeSrvRecordRequestAsync(Request request, string hostName, CancellationToken ct)
        {
            // Validation happens outside the try block, so nothing it throws is converted into a
            // null result.
            Parameter.RequiresNotNull(request);
            Parameter.RequiresNotNullOrWhiteSpace(hostName);

            try
            {
                var responseDataDataStream = await udpTaskClient.WriteAndReadAsync(hostName, request.RequestData, ct);
                return recordDataReader.ParseData(responseDataDataStream);
            }
            catch (OperationCanceledException)
            {
                // This handler also catches TaskCanceledException, a subclass of
                // OperationCanceledException.
                Log.Info("SRV record request over UDP was canceled.");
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
