/*
 * Receiver variant that actively searches: its sender step hands the receiver's UDP client, the
 * requested device types and the cancellation token to the injected ISender, and finishes when
 * that sender's StartAsync does. All other behavior is inherited from Receiver.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Common.Net;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    internal class ActiveReceiver : Receiver, IActiveReceiver
    { 
        private readonly ISender sender;

        public ActiveReceiver(ISender sender, Func<EndPoint, IUdpClientWrapper> udpClientWrapperProvider, IPEndPoint networkInterfaceEndPoint) : base(udpClientWrapperProvider, networkInterfaceEndPoint)
        {
            this.sender = sender;
        }

        override protected async Task StartSenderTaskAsync(IUdpClientWrapper udpClient, IReadOnlyCollection<DeviceType> deviceTypes, CancellationToken ct)
        {
            await sender.StartAsync(udpClient, deviceTypes, ct);
        }

    }
}
