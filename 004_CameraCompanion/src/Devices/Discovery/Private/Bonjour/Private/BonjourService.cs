/*
 * Finds devices with Bonjour (mDNS) by sending query packets to the multicast group from each
 * address the network helper returns, then parsing the replies. The public SearchAsync starts one
 * search per address and waits for all of them. Each per-address search runs three tasks that
 * share a linked CancellationTokenSource: a sender that repeats the queries, a receiver that
 * queues raw datagrams in a BlockingCollection, and a consumer that parses them. Whichever task
 * ends first cancels the shared source, and a registered callback then closes the socket, which
 * stops the other two. Every parsed device goes to the discovery mediator, but only requested
 * types reach the progress callback.
 */
using System;
using Axis.Core.Logging;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Threading;
using Common.Net;

namespace CameraCompanion.Devices.Discovery.Private.Bonjour.Private
{
    internal class BonjourService : IBonjourService
    {
        private static readonly IPAddress BonjourMulticastAddress = IPAddress.Parse("224.0.0.251");
        /// <summary>
        /// BonjourPortPassiveSearch is a const, so it is already 5353 here even though it is
        /// declared below; a static readonly field in its place would still read as 0 at this
        /// point.
        /// </summary>
        private static readonly IPEndPoint AnnounceEndPoint = new IPEndPoint(BonjourMulticastAddress, BonjourPortPassiveSearch);
        /// <summary>
        /// Used as the destination port for queries. Only a client bound to this port joins the
        /// multicast group; the searches here bind to port 0, so they never join.
        /// </summary>
        private const int BonjourPortPassiveSearch = 5353;
        /// <summary>
        /// Milliseconds to wait after each full round of query packets before the next round.
        /// </summary>
        private const int AnnoucementDelay = 6000;
        /// <summary>
        /// Size in bytes of the socket receive buffer, so bursts of replies can queue while the
        /// consumer parses.
        /// </summary>
        private const int ReceiveBufferSize = 200000;
        private const int SocketTimeToLive = 64;

        private readonly IBonjourParser parser;
        private readonly INetworkHelper networkHelper;
        private readonly IDiscoveryMediator discoveryMediator;
        /// <summary>
        /// Each entry supplies one query packet per round and is also handed to the parser to
        /// recognise replies.
        /// </summary>
        private readonly IEnumerable<IBonjourSearchInfo> searchInfos;

        public BonjourService(
            IBonjourParser parser,
            INetworkHelper networkHelper,
            IEnumerable<IBonjourSearchInfo> searchInfos,
            IDiscoveryMediator discoveryMediator)
        {
            this.parser = parser;
            this.networkHelper = networkHelper;
            this.searchInfos = searchInfos;
            this.discoveryMediator = discoveryMediator;
        }

        public async Task SearchAsync(
            Action<DiscoveredDevice> progress,
            IReadOnlyCollection<DeviceType> deviceTypes,
            CancellationToken ct)
        {
            Log.Debug("Bonjour discovery search starting.");

            IList<Task> searchTasks = new List<Task>();
            // With no addresses the list stays empty and WhenAll completes at once.
            foreach (IPAddress networkInterface in networkHelper.GetInterfaceAddresses())
            {
                Log.Debug("Starting Bonjour discovery on network interface {0}", networkInterface);
                searchTasks.Add(SearchAsync(progress, networkInterface, deviceTypes, ct));
            }

            Log.Debug("Waiting for search to finish");
            // A SocketException on one address is caught inside that address's task, so it does
            // not fault this await. Other exceptions, such as one thrown by the parser other than
            // FormatException, do propagate here.
            await Task.WhenAll(searchTasks);

            Log.Debug("Bonjour discovery completed.");
        }

        private async Task SearchAsync(
            Action<DiscoveredDevice> progress,
            IPAddress networkInterfaceAddress,
            IReadOnlyCollection<DeviceType> deviceTypes,
            CancellationToken ct)
        {
            try
            {
                // Port 0 lets the OS choose a free port. Replies sent back to that port are read
                // by ReceiveAnnouncements.
                UdpClient udpClient = CreateUdpClient(networkInterfaceAddress, 0);
                // The linked source is cancelled by the caller's token or by any of the three
                // tasks. The registration then closes the client, which is what unblocks the
                // synchronous Receive call.
                using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
                using (cts.Token.Register(() => CloseClient(udpClient)))
                using (BlockingCollection<byte[]> packetsToProcess = new BlockingCollection<byte[]>())
                {
                    // The task named processPacket runs the receive loop, and receiveData runs the
                    // parsing loop. Both block their threads, so they are started as long-running
                    // tasks.
                    Task processPacket = LongRunningTask.Run(
                        () => ReceiveAnnouncements(udpClient, networkInterfaceAddress, packetsToProcess, cts),
                        ct);

                    Task receiveData = LongRunningTask.Run(
                        () => ProcessData(networkInterfaceAddress, packetsToProcess, progress, deviceTypes, cts),
                        ct);

                    Task searchTask = SendSearchPacketsAsync(udpClient, cts);

                    // Each task cancels cts in its finally block, so the client is already closed
                    // by the time the collection is disposed here.
                    await Task.WhenAll(processPacket, receiveData, searchTask);
                }
            }
            catch (SocketException e)
            {
                // This mainly catches a failure to bind or configure the socket in
                // CreateUdpClient; in that case no task was started.
                Log.Warn("Socket exception while searching {0}", e);
            }
        }

        private async Task SendSearchPacketsAsync(UdpClient udpClient, CancellationTokenSource cts)
        {
            try
            {
                Log.Debug("Starting Bonjour discovery search.");

                // One round sends every search info's packet in order. Rounds repeat until the
                // shared source is cancelled.
                while (!cts.IsCancellationRequested)
                {
                    foreach (IBonjourSearchInfo info in searchInfos)
                    {
                        Log.Trace($"Sending bonjour announcement packet for {info.ValidDeviceType}");
                        await SendAnnouncementAsync(udpClient, info.BonjourSearchPacket.ToArray());
                    }

                    // Waiting with the token makes cancellation end the delay at once with
                    // OperationCanceledException.
                    await Task.Delay(AnnoucementDelay, cts.Token);
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("Search canceled while sending packets.");
            }
            catch (SocketException e)
            {
                Log.Warn("Announcement requests failed {0}.", e);
            }
            catch (ObjectDisposedException)
            {
                Log.Info("Announcement closed.");
            }
            catch (NullReferenceException)
            {
                Log.Info("Announcement closed.");
            }
            finally
            {
                // Ending the sender, whether on cancellation or on a send error, cancels the whole
                // per-address search. Passing false lets every registered callback run before any
                // exception from them is thrown.
                cts.Cancel(false);
            }
        }

        /// <summary>
        /// Runs as the token's cancellation callback. Exceptions are logged rather than thrown,
        /// because they would otherwise surface from whichever Cancel call triggered it.
        /// </summary>
        private static void CloseClient(UdpClient udpClient)
        {
            try
            {
                udpClient.Close();
            }
            catch (SocketException e)
            {
                Log.Debug("Problems when closing udp client, may occur normally {0}", e);
            }
            catch (NullReferenceException)
            {
                Log.Debug("Problems when closing udp client, may occur normally");
            }
            catch (ObjectDisposedException)
            {
                Log.Debug("Exception when closing udp client, may occur normally");
            }
        }

        private static UdpClient CreateUdpClient(IPAddress networkInterfaceAddress, int port)
        {
            UdpClient udpClient = null;
            try
            {
                // The object initializer sets the receive buffer size on the socket after the
                // constructor has bound it to the interface address.
                udpClient = new UdpClient(new IPEndPoint(networkInterfaceAddress, port))
                {
                    Client =
                    {
                        ReceiveBufferSize = ReceiveBufferSize
                    }
                };
                udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udpClient.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, SocketTimeToLive);
                // Joining the multicast group only matters for a listener on 5353; for port 0 this
                // step is skipped.
                if (port == BonjourPortPassiveSearch)
                {
                    udpClient.JoinMulticastGroup(BonjourMulticastAddress, networkInterfaceAddress);
                }

                // Clearing the local variable before returning means the finally block closes the
                // client only when setup threw. The exception still propagates to the caller.
                UdpClient returnValue = udpClient;
                udpClient = null;
                return returnValue;
            }
            finally
            {
                if (udpClient != null)
                {
                    try
                    {
                        udpClient.Close();
                    }
                    catch (SocketException e)
                    {
                        Log.Warn("Socket exception when closing the UDP client: {0}", e);
                    }
                    catch (ObjectDisposedException e)
                    {
                        Log.Warn("Socket exception when disposing the UDP client: {0}", e);
                    }
                    catch (NullReferenceException e)
                    {
                        Log.Warn("Null reference exception when closing the UDP client: {0}", e);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the BeginSend/EndSend pair in a Task aimed at the multicast endpoint on 5353. The
        /// byte count it returns is discarded.
        /// </summary>
        private static async Task SendAnnouncementAsync(UdpClient udpClient, byte[] packet)
        {
            await Task<int>.Factory.FromAsync(
                udpClient.BeginSend,
                udpClient.EndSend,
                packet,
                packet.Length,
                AnnounceEndPoint,
                null);
        }

        private static void ReceiveAnnouncements(
            UdpClient udpClient,
            IPAddress networkInterfaceAddress,
            BlockingCollection<byte[]> packetsToProcess,
            CancellationTokenSource cts)
        {
            Log.Debug("Receive announcements started");

            // Declared outside the try so the warning below can name the sender of the last
            // datagram.
            IPEndPoint remoteEndpoint = null;
            try
            {
                while (!cts.IsCancellationRequested)
                {
                    remoteEndpoint = new IPEndPoint(IPAddress.Any, 0);
                    // Blocks until a datagram arrives or the socket is closed by cancellation.
                    // Closing surfaces as one of the exceptions caught below.
                    byte[] packet = udpClient.Receive(ref remoteEndpoint);
                    Log.Trace("Bonjour packet received from {0}", remoteEndpoint);
                    // Adding with the token throws OperationCanceledException once the shared
                    // source is cancelled.
                    packetsToProcess.Add(packet, cts.Token);
                    Log.Trace($"Packet added for processing: {remoteEndpoint}");
                }
            }
            catch (ObjectDisposedException)
            {
                Log.Debug("Socket was closed");
            }
            catch (OperationCanceledException)
            {
                Log.Debug("Collection was canceled");
            }
            catch (NullReferenceException)
            {
                Log.Debug("Socket was closed");
            }
            catch (InvalidOperationException e)
            {
                Log.Warn("Retrieving data from socket failed: {0}", e);
            }
            catch (SocketException e)
            {
                // Interrupted and Shutdown are the errors a closed socket produces, so they are
                // logged as a normal stop rather than a failure.
                if (e.SocketErrorCode == SocketError.Interrupted || e.SocketErrorCode == SocketError.Shutdown)
                {
                    Log.Debug("Socket was closed");
                }
                else
                {
                    Log.Warn(
                        "Retrieving data from socket failed on interface {0}, sender {1}, {2}",
                        networkInterfaceAddress,
                        remoteEndpoint,
                        e);
                }
            }
            finally
            {
                try
                {
                    // Marking the collection complete lets the consumer's IsCompleted check end
                    // its loop once the queue is empty. The catch covers the case where the
                    // collection was already disposed.
                    packetsToProcess.CompleteAdding();
                }
                catch (ObjectDisposedException)
                {
                    Log.Debug("Collection was closed");
                }

                cts.Cancel(false);
            }

            Log.Debug("Receive announcements completed");
        }

        /// <summary>
        /// Consumer side of the queue. It runs until the collection is completed and empty, or
        /// until the shared source is cancelled.
        /// </summary>
        private void ProcessData(
            IPAddress networkInterfaceAddress,
            BlockingCollection<byte[]> packetsToProcess,
            Action<DiscoveredDevice> progress,
            IReadOnlyCollection<DeviceType> deviceTypes,
            CancellationTokenSource cts)
        {
            Log.Trace("Process data started");

            try
            {
                while (!packetsToProcess.IsCompleted)
                {
                    // Take blocks until a packet is queued. It throws InvalidOperationException
                    // when the collection is completed and empty, and OperationCanceledException
                    // when the token is cancelled.
                    byte[] packet = packetsToProcess.Take(cts.Token);
                    DiscoveredDevice discoveredDevice = TryParseBonjourPacket(
                        networkInterfaceAddress,
                        packet,
                        deviceTypes);

                    if (discoveredDevice != null)
                    {
                        // The progress callback runs on this long-running thread, not on the
                        // caller's context.
                        progress(discoveredDevice);
                    }
                }
            }

            catch (InvalidOperationException)
            {
                Log.Trace("No more data to process");
            }
            catch (OperationCanceledException)
            {
                Log.Debug("Collection was canceled");
            }
            finally
            {
                cts.Cancel(false);
            }

            Log.Trace("Process data completed");
        }

        /// <summary>
        /// Returns null when the parser yields nothing, the packet is malformed, or the device type
        /// was not requested. Any other exception escapes to the caller.
        /// </summary>
        private DiscoveredDevice TryParseBonjourPacket(
            IPAddress networkInterface,
            byte[] packet,
            IReadOnlyCollection<DeviceType> deviceTypes)
        {
            try
            {
                BonjourDevice device = parser.Parse(packet, searchInfos);
                if (device != null)
                {
                    DiscoveredDevice discoveredDevice = GetDiscoveredDevice(
                        new DiscoveredBonjourDevice(
                            device.HostAddress,
                            device.Identifier,
                            device.Name,
                            networkInterface,
                            device.DeviceType,
                            device.Ipv4LinkLocalAddress,
                            device.Ipv6LinkLocalAddress));

                    // The mediator is told about every parsed device, even ones the type filter
                    // below drops.
                    discoveryMediator.OnDiscoveredBonjourDevice(discoveredDevice);

                    // For example, with deviceTypes empty, devices still reach the mediator but
                    // none is returned for progress.
                    if (deviceTypes.Contains(device.DeviceType))
                    {
                        Log.Trace($"Adding device found with bonjour: {discoveredDevice}");
                        return discoveredDevice;
                    }

                    Log.Trace($"Ignoring device found with bonjour: {discoveredDevice}");
                }
            }
            catch (FormatException e)
            {
                Log.Trace("Failed to parse bonjour packet. {0}", e);
            }

            return null;
        }

        /// <summary>
        /// Prefers the IPv4 endpoint. It uses the link-local endpoint when there is no IPv4
        /// address, or when the receiving interface's own address is link-local and a link-local
        /// endpoint exists. For example, an IPv4 reply received on a link-local interface address
        /// is reported with its link-local endpoint.
        /// </summary>
        private static DiscoveredDevice GetDiscoveredDevice(DiscoveredBonjourDevice device)
        {
            IPEndPoint ipEndPoint = device.Ipv4Address;
            if (ipEndPoint == null)
            {
                ipEndPoint = device.LinkLocal;
            }
            else if (device.LinkLocal != null && LinkLocalIdentifier.IsAddressLinkLocal(device.InterfaceAddress.ToString()))
            {
                ipEndPoint = device.LinkLocal;
            }

            // The chosen endpoint gives both the address string and the port, which is cast to
            // uint. The IPv6 link-local address is passed separately and is null when absent.
            return new DiscoveredDevice(
                device.SerialNumber,
                ipEndPoint.Address.ToString(),
                (uint)ipEndPoint.Port,
                device.Name,
                device.ServiceType,
                null,
                device.Ipv6LinkLocal?.Address?.ToString());
        }
    }
}
