/*
 * Sends one SRV request to every DNS server the machine uses, over TCP and UDP at the same time,
 * and returns the first endpoint that any response yields. All requests share a linked token that
 * cancels after ten seconds or when the caller's token cancels. The first usable result cancels
 * the other requests, waits for them and returns. If no response is usable, Failed is returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Common.Net;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class RecordResolver : IRecordResolver
    {
        /// <summary>
        /// Milliseconds, so CancelAfter stops all requests after 10 seconds.
        /// </summary>
        private const int ResolveTimeout = 10000;
        /// <summary>
        /// An additional entry with this address text is treated as unusable.
        /// </summary>
        private const string EmptyAddress = "0.0.0.0";

        private readonly INetworkHelper networkHelper;
        private readonly ITcpRequestService tcpRequestService;
        private readonly IUdpRequestService udpRequestService;

        public RecordResolver(INetworkHelper networkHelper, ITcpRequestService tcpRequestService, IUdpRequestService udpRequestService)
        {
            this.networkHelper = networkHelper;
            this.tcpRequestService = tcpRequestService;
            this.udpRequestService = udpRequestService;
        }

        public async Task<SrvRecordResult> ResolveSrvRecordAsync(Request srvRequest, CancellationToken ct)
        {
            Parameter.RequiresNotNull(srvRequest);
            Log.Info("Start resolve SRV request.");

            var dnsServers = networkHelper.GetComputerDnsServers();
            // Linked, so cancelling the caller's token also stops every request.
            var ctSource = CancellationTokenSource.CreateLinkedTokenSource(ct);
            ctSource.CancelAfter(ResolveTimeout);
            
            var requestTasks = new List<Task<SrvRecord>>();

            // Two tasks per server, so 2 servers give 4 tasks. With no servers the loop never runs
            // and Failed is returned.
            foreach (var dns in dnsServers)
            {
                requestTasks.Add(tcpRequestService.MakeSrvRecordRequestAsync(srvRequest, dns, ctSource.Token));
                requestTasks.Add(udpRequestService.MakeSrvRecordRequestAsync(srvRequest, dns, ctSource.Token));
            }

            while (requestTasks.Any())
            {
                // Removing each finished task keeps the loop finite.
                var completedTask = await Task.WhenAny(requestTasks);
                requestTasks.Remove(completedTask);

                // Awaiting the finished task rethrows if it faulted or was canceled, which ends
                // the whole resolve with that exception.
                var ipEndPoint = ParseAddress(await completedTask);
                if (ipEndPoint != null)
                {
                    ctSource.Cancel();
                    // The remaining requests are awaited after cancellation so none outlives this
                    // call. WhenAll rethrows if one of them faults or ends canceled.
                    await Task.WhenAll(requestTasks);
                    Log.Info("Successfully resolved {0}:{1}", ipEndPoint.Address, ipEndPoint.Port);
                    return new SrvRecordResult(ipEndPoint);
                }
            }
            
            Log.Warn("Failed to resolve SRV record.");
            return SrvRecordResult.Failed;
        }

        private static IPEndPoint ParseAddress(SrvRecord result)
        {
            if (result == null || result.Answer == null)
            {
                return null;
            }
            
            var additional = result.AdditionalEntries.FirstOrDefault(a => a.Domain == result.Answer.Target);
            if (additional == null)
            {
                return null;
            }

            if (result.Answer.Port == 0 || additional.Address.ToString() == EmptyAddress)
            {
                Log.Info("Not able to parse result. Port or address is invalid.");
                return null;
            }

            return new IPEndPoint(additional.Address, result.Answer.Port);
        }
    }
}
