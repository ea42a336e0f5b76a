/*
 * Repeatedly sends SSDP search requests from one UDP client until cancellation is requested. One
 * search packet is built per requested device type. Its search target comes from the first search
 * info whose valid device type equals that type, and its maximum response time is fixed. Every
 * packet is sent in each round, and the sender then waits the configured delay before the next
 * round.
 */
namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using global::Common.Net;

    internal class Sender : ISender
    {
        private const int DefaultDelayBetweenSearchPacketsInSeconds = 5;
        private readonly TimeSpan delayBetweenSearchPackets;
        /// <summary>
        /// Written into the MX header of each search packet as whole seconds, so 6 seconds becomes
        /// "6".
        /// </summary>
        private readonly TimeSpan maxSearchWaitTime = TimeSpan.FromSeconds(6);

        private readonly IEnumerable<ISsdpSearchInfo> searchInfoList;

        /// <summary>
        /// The chained constructor has already stored both values when this body runs.
        /// </summary>
        public Sender(IEnumerable<ISsdpSearchInfo> searchInfoList) : this(searchInfoList, TimeSpan.FromSeconds(DefaultDelayBetweenSearchPacketsInSeconds))
        {
            this.searchInfoList = searchInfoList;
        }

        public Sender(IEnumerable<ISsdpSearchInfo> searchInfoList, TimeSpan delayBetweenSearchPackets)
        {
            this.searchInfoList = searchInfoList;
            this.delayBetweenSearchPackets = delayBetweenSearchPackets;
        }

        public async Task StartAsync(IUdpClientWrapper udpClient, IReadOnlyCollection<DeviceType> deviceTypes, CancellationToken ct)
        {
            Parameter.RequiresNotNull(udpClient);
            ct.ThrowIfCancellationRequested();

            var endPoint = udpClient.LocalEndPoint;
            Log.Debug("SSDP sender started on interface {0}", endPoint);

            // Packets are built once, before the first send. A device type with no matching search
            // info makes this line throw before anything is sent. An empty collection leaves the
            // loop only waiting between rounds.
            List<SsdpPacket> packets = deviceTypes.Select(deviceType => SsdpPacket.CreateSearchPacket(maxSearchWaitTime, GetFirstMatchingSearchTarget(deviceType))).ToList();

            // Send search packets until told otherwise.
            while (!ct.IsCancellationRequested)
            {
                foreach (SsdpPacket packet in packets)
                {
                    byte[] packetData = packet.ConvertToBytePacket();
                    await udpClient.SendAsync(packetData, packetData.Length, packet.DestinationIPEndPoint);
                }

                // Wait before resending the packets, or exit on cancel.
                await Task.Delay(delayBetweenSearchPackets, ct);
            }

            // Reached only when cancellation is seen at the loop check, because a cancelled delay
            // throws instead.
            Log.Info("SSDP sender finished on interface {0}", endPoint);

        }

        private string GetFirstMatchingSearchTarget(DeviceType deviceType)
        {
            // First throws InvalidOperationException when no search info matches the device type.
            return this.searchInfoList.First(info => deviceType.Equals(info.ValidDeviceType)).Service;
        }
    }
}
