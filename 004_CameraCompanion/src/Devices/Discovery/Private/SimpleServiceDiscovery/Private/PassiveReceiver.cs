/*
 * Receiver variant that only listens: it sends nothing, joins a multicast group on the chosen
 * interface when its UDP client is created, and forwards every received packet to the report
 * callback until cancellation.
 */
using Axis.Core.Logging;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Common.Net;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    internal class PassiveReceiver : Receiver, IPassiveReceiver
    {
        /// <summary>
        /// Kept here as well as in the base class for the multicast join and the log messages.
        /// </summary>
        private IPEndPoint _networkInterfaceEndPoint;
        private readonly IPAddress multicastAddress;

        public PassiveReceiver(Func<EndPoint, IUdpClientWrapper> udpClientWrapperProvider, IPEndPoint networkInterfaceEndPoint, IPAddress multicastAddress) : base(udpClientWrapperProvider, networkInterfaceEndPoint)
        {
            this._networkInterfaceEndPoint = networkInterfaceEndPoint;
            this.multicastAddress = multicastAddress;
        }

        /// <summary>
        /// Returns an already completed task, so no search request is ever sent.
        /// </summary>
        protected override Task StartSenderTaskAsync(IUdpClientWrapper udpClient, IReadOnlyCollection<DeviceType> deviceTypes, CancellationToken ct)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The base client is created first and then joined to multicastAddress using the interface
        /// end point's address.
        /// </summary>
        protected override IUdpClientWrapper CreateUdpClient()
        {
            var udpClient = base.CreateUdpClient();
            udpClient.JoinMulticastGroup(multicastAddress, _networkInterfaceEndPoint.Address);
            return udpClient;
        }

        protected override void ReceiveAnnouncements(IUdpClientWrapper udpClient, Action<UdpResponse> reportUdpResponseAction, CancellationToken ct)
        {
            Log.Debug($"Receive multicast announcements started on interface {this._networkInterfaceEndPoint}");
            // The token is checked only before each Receive call, so a cancellation takes effect
            // once the current call returns; every packet is reported without filtering.
            while (!ct.IsCancellationRequested)
            {
                var response = udpClient.Receive();
                Log.Trace($"SSDP multicast packet received from {response.Sender}");
                reportUdpResponseAction(response);
            }

            Log.Debug($"Receive multicast announcements completed on interface: {this._networkInterfaceEndPoint}");
        }
    }
}
