/*
 * Runs SSDP discovery on one network interface. A UDP client is built from the injected provider,
 * and a long-running loop receives packets and passes each to the caller's callback while a
 * derived class's sender task runs alongside on the same client. Cancelling the token closes and
 * disposes the client, which ends receiving with an exception. Disposal errors and interrupted or
 * shut-down socket errors end the call normally, while security errors and other socket errors are
 * rethrown as SsdpException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Common.Net;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    internal abstract class Receiver : IReceiver
    {
        /// <summary>
        /// Multicast time to live applied to each client this class creates.
        /// </summary>
        private const int IpMulticastTimeToLive = 64;
        private readonly Func<EndPoint, IUdpClientWrapper> udpClientWrapperProvider;
        private readonly IPEndPoint networkInterfaceEndPoint;

        internal Receiver(Func<EndPoint, IUdpClientWrapper> udpClientWrapperProvider, IPEndPoint networkInterfaceEndPoint)
        {
            this.udpClientWrapperProvider = udpClientWrapperProvider;
            this.networkInterfaceEndPoint = networkInterfaceEndPoint;
        }

        /// <summary>
        /// Completes only after both the receive loop and the sender task finish; disposing the
        /// registration afterwards detaches the close callback from the token.
        /// </summary>
        public async Task StartAnnouncementRequestAsync(Action<UdpResponse> reportUdpResponseAction, IReadOnlyCollection<DeviceType> deviceTypes,
                                                        CancellationToken ct)
        {
            Parameter.RequiresNotNull(reportUdpResponseAction, nameof(reportUdpResponseAction));

            ct.ThrowIfCancellationRequested();

            Log.Debug($"SSDP receiver started on interface: {this.networkInterfaceEndPoint}");

            try
            {
                var udpClient = this.CreateUdpClient();
                // The receive loop checks the token only before each Receive call, so ending a
                // pending receive relies on this registered close of the client.
                using (this.RegisterCancellationAction(udpClient, ct))
                {
                    var receiverTask = this.StartReceiverTasksAsync(udpClient, reportUdpResponseAction, ct);
                    var senderTask = this.StartSenderTaskAsync(udpClient, deviceTypes, ct);

                    // If either task faults, the await rethrows its exception and the matching
                    // catch below maps it.
                    await Task.WhenAll(receiverTask, senderTask);

                    Log.Info($"SSDP receiver and sender have finished: {this.networkInterfaceEndPoint}");
                }
            }
            catch (System.Security.SecurityException ex)
            {
                Log.Warn("Socket binding failed {0}", ex);
                throw new SsdpException("Security error, {0}", ex);
            }
            catch (ObjectDisposedException ex)
            {
                // Arises when the cancellation callback disposed the client during use; the method
                // then completes without error.
                Log.Info("Exception when closed udp client, may occur normally: {0}", ex);
            }
            catch (SocketException ex)
            {
                // These codes mean the client was closed, so the method returns quietly instead of
                // throwing.
                if (IsSocketShutdownException(ex))
                {
                    Log.Debug("Socket was closed");
                    return;
                }
                Log.Warn($"Retrieving data from socket failed for interface: {this.networkInterfaceEndPoint} " + $"| Error: {ex}");
                throw new SsdpException("Socket error, {0}", ex);
            }
        }

        /// <summary>
        /// Virtual; the base version only applies the multicast time to live to the provided
        /// client.
        /// </summary>
        protected virtual IUdpClientWrapper CreateUdpClient()
        {
            var udpClient = this.udpClientWrapperProvider(this.networkInterfaceEndPoint);

            udpClient.SetIPMulticastTimeToLive(IpMulticastTimeToLive);

            return udpClient;
        }

        protected virtual void ReceiveAnnouncements(IUdpClientWrapper udpClient, Action<UdpResponse> reportUdpResponseAction, CancellationToken ct)
        {
            Log.Debug($"Receive announcements started on interface {this.networkInterfaceEndPoint}");

            // Cancellation is seen only between packets; an exception from Receive, for example
            // after the client is closed, ends the loop and faults the receiver task.
            while (!ct.IsCancellationRequested)
            {
                var response = udpClient.Receive();
                Log.Trace($"SSDP packet received from {response.Sender}");

                reportUdpResponseAction(response);
            }

            Log.Debug($"Receive announcements completed on interface: {this.networkInterfaceEndPoint}");
        }

        protected abstract Task StartSenderTaskAsync(IUdpClientWrapper udpClient, IReadOnlyCollection<DeviceType> deviceTypes, CancellationToken ct);

        private Task StartReceiverTasksAsync(IUdpClientWrapper udpClient, Action<UdpResponse> reportUdpResponseAction, CancellationToken ct)
        {
            return LongRunningTask.Run(() => this.ReceiveAnnouncements(udpClient, reportUdpResponseAction, ct));
        }

        private CancellationTokenRegistration RegisterCancellationAction(IUdpClientWrapper udpClient, CancellationToken ct)
        {
            // Runs once when the token is cancelled, or at once during Register if it already is;
            // close errors are only logged, and the finally block disposes the client in every
            // case.
            return ct.Register(() =>
            {
                try
                {
                    udpClient.Close();
                    Log.Debug($"SSDP receiver stopped on interface: {this.networkInterfaceEndPoint}");
                }
                catch (SocketException ex)
                {
                    Log.Info("Problems when closing udp client, may occur normally: {0}", ex);
                }
                catch (ObjectDisposedException ex)
                {
                    Log.Info("Problems when closing udp client, may occur normally: {0}", ex);
                }
                finally
                {
                    udpClient.Dispose();
                    udpClient = null;
                    Log.Trace($"udpClient disposed on interface: {this.networkInterfaceEndPoint}");
                }
            });
        }

        /// <summary>
        /// Throws InvalidCastException for anything other than a SocketException, which is the only
        /// type its caller passes. Error code 10058 or 10004 returns true, and any other code
        /// returns false.
        /// </summary>
        private static bool IsSocketShutdownException(Exception exception)
        {
            const int WSAESHUTDOWN = 10058; // On Mac: SocketShutdownException (the socket has been shut down)
            const int WSAEINTR = 10004; // When socket was closed
            var socketException = exception as SocketException;
            if (socketException == null)
            {
                throw new InvalidCastException("The exception is not an socket exception");
            }

            return (int)socketException.SocketErrorCode == WSAEINTR || (int)socketException.SocketErrorCode == WSAESHUTDOWN;
        }
    }
}
