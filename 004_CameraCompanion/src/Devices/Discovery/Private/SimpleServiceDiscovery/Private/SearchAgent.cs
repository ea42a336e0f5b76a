/*
 * Starts SSDP discovery on one interface by running two receivers at once. The active one is
 * created for the given address with port 0, and the passive one for any address on the SSDP
 * multicast port together with the multicast group address. Both share the caller's callback,
 * device types and token, and the search finishes only when both have finished.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Common.Net;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    internal class SearchAgent : ISearchAgent
    {
        private readonly Func<IPEndPoint, IActiveReceiver> activeReceiverProvider;
        private readonly Func<IPEndPoint, IPAddress, IPassiveReceiver> passiveReceiverProvider;

        /// <summary>
        /// Null providers are rejected here, so SearchAsync calls them without checks.
        /// </summary>
        public SearchAgent(Func<IPEndPoint, IActiveReceiver> activeReceiverProvider, Func<IPEndPoint, IPAddress, IPassiveReceiver> passiveReceiverProvider)
        {
            Parameter.RequiresNotNull(activeReceiverProvider);
            Parameter.RequiresNotNull(passiveReceiverProvider);

            this.activeReceiverProvider = activeReceiverProvider;
            this.passiveReceiverProvider = passiveReceiverProvider;
        }
        
        public async Task SearchAsync(IPAddress ipAddress, Action<UdpResponse> reportUdpResponseAction, IReadOnlyCollection<DeviceType> deviceTypes,
                                      CancellationToken ct)
        {
            // An empty collection gives an empty list in the log; a null deviceTypes makes
            // string.Join throw before any receiver starts.
            var deviceTypeString = string.Join(", ", deviceTypes);
            Log.Info("SSDP discovery search starting for " + deviceTypeString +
                     " on network interface: " + ipAddress);

            // Port 0 lets the operating system choose a free local port for the active receiver.
            var activeReceiver = this.activeReceiverProvider(new IPEndPoint(ipAddress, 0));
            var ssdpMulticastEndpoint = SsdpConstants.SsdpMulticastEndpoint();
            var passiveReceiver = this.passiveReceiverProvider(new IPEndPoint(IPAddress.Any, ssdpMulticastEndpoint.Port),
                                                               ssdpMulticastEndpoint.Address);

            var activeReceiverTask = activeReceiver.StartAnnouncementRequestAsync(reportUdpResponseAction, deviceTypes, ct);
            var passiveReceiverTask = passiveReceiver.StartAnnouncementRequestAsync(reportUdpResponseAction, deviceTypes, ct);

            await Task.WhenAll(activeReceiverTask, passiveReceiverTask);

            Log.Info($"SSDP discovery finished on network interface {ipAddress}");
        }
    }
}
