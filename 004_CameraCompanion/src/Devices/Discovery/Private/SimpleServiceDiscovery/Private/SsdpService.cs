namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using global::Common.Net;

    /// <summary>
    /// SSDP service class implementation that sends an SSDP search message for SSDP devices and reports back any responding 
    /// SSDP packet as an ssdp device. A discovered ssdp device is not necessarily a supported device, and thus we need to handle
    /// the responses accordingly.
    /// </summary>
    internal class SsdpService : ISsdpService
    {
        /// <summary>
        /// Model names matched case-insensitively as substrings; a device whose model contains any
        /// of these is held back rather than reported at once.
        /// </summary>
        private static readonly IEnumerable<string> SuspiciousModelNames = new[] { "twonky" };

        /// <summary>
        /// The NTS Header is bundled with the unique service name (USN), and needs to be split out before using
        /// it in comparision. USN is bundled by a "::". Ex:<br />
        /// <code>
        /// USN: uuid:device-uuid::urn:domain:service:type  </code> <seealso cref="HandleDevice"/>
        /// </summary> 
        private const string UsnNameSplit = "::";
        /// <summary>
        /// Runs one search per local IPv4 address and feeds each received UDP response to the
        /// callback given to it.
        /// </summary>
        private readonly ISearchAgent searchAgent;
        private readonly ISsdpDeviceFactory packetProcessor;
        private readonly ISsdpPacketParser packetParser;
        private readonly IEnumerable<ISsdpSearchInfo> searchInfos;

        private readonly IIPAddressHelper ipAddressHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="SsdpService"/> class.
        /// </summary>
        /// <param name="ipAddressHelper">IPAddress helper implementation class <see cref="IIPAddressHelper"/></param>
        /// <param name="searchAgent">Search agent that handles sending all packets</param>
        /// <param name="packetProcessor">Ssdp packet factory for packets to objects <see cref="ISsdpDeviceFactory"/></param>
        /// <param name="packetParser">Ssdp bytepacket to SsdpPacket parser <see cref="ISsdpPacketParser"/></param>
        /// <param name="searchInfos">List of target names and device types used in the search</param>
        public SsdpService(
            IIPAddressHelper ipAddressHelper, 
            ISearchAgent searchAgent,
            ISsdpDeviceFactory packetProcessor, 
            ISsdpPacketParser packetParser,
            IEnumerable<ISsdpSearchInfo> searchInfos)
        {
            this.searchAgent = searchAgent;
            this.packetProcessor = packetProcessor;
            this.packetParser = packetParser;
            this.searchInfos = searchInfos;
            this.ipAddressHelper = ipAddressHelper;
        }

        /// <summary>
        /// Search for devices on all interfaces.
        /// </summary>
        /// <param name="progress">Callback with devices</param>
        /// <param name="deviceTypes">Types of devices to search for</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Nothing if the search was successfull, exception otherwise.</returns>
        public async Task SearchAsync(Action<DiscoveredDevice> progress, IReadOnlyCollection<DeviceType> deviceTypes, CancellationToken ct)
        {
            Parameter.RequiresNotNull(progress);
            Log.Debug("SSDP discovery search starting.");
            try
            {
                // Producer-consumer queue: search agents add responses, a single processor task
                // takes them. Cancellation completes it so the processor loop can end.
                var packetsToProcess = new BlockingCollection<UdpResponse>();
                using (CancellationTokenRegistration cancellationTokenRegistration = RegisterCancellationToken(ct, packetsToProcess))
                {
                    // Start processor thread, send search messages and wait for completion.
                    Task processTask = Task.Run(() => ProcessSsdpPacketsToDevicesAsync(packetsToProcess, progress, ct));

                    IList<Task> searchAgentsTasks = new List<Task>();
                    foreach (IPAddress address in ipAddressHelper.LocalIpv4Addresses())
                    {
                        // Adds go through SafeAddPacket because a late response can arrive after
                        // cancellation has completed or disposed the collection.
                        searchAgentsTasks.Add(searchAgent.SearchAsync(address, packet => SafeAddPacket(packetsToProcess, packet), deviceTypes, ct));
                    }

                    // Wait for search agents to finish, but awaits them to register all their packets internally.
                    await Task.WhenAll(searchAgentsTasks);
                    // The collection is completed here or by cancellation, so the processor task
                    // can finish once the queued packets are handled.
                    try
                    {
                        packetsToProcess.CompleteAdding();
                    }
                    catch (ObjectDisposedException)
                    {
                        Log.Info("Collection already closed");
                    }

                    Log.Debug("All search agents have finished");

                    // Wait for all packets to be processed
                    await processTask;
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("Search canceled");
            }
            catch (SsdpException e)
            {
                Log.Info($"Search error: {e}");
            }

            Log.Debug("SSDP discovery completed");
        }

        private static CancellationTokenRegistration RegisterCancellationToken(CancellationToken ct, BlockingCollection<UdpResponse> packetsToProcess)
        {
            // Completing adding on cancel unblocks Take and ends the IsCompleted loop. The
            // registration is disposed with the using block before the method returns.
            return ct.Register(() =>
            {
                try
                {
                    // Can run after the processor has disposed the collection, hence the
                    // ObjectDisposedException catch.
                    packetsToProcess.CompleteAdding();
                }
                catch (ObjectDisposedException)
                {
                    // Safe, worst case, bad threading environment.
                    Log.Info("Collection already closed");
                }
            });
        }

        private static void SafeAddPacket(BlockingCollection<UdpResponse> packetsToProcess, UdpResponse udpResponse)
        {
            try
            {
                // Throws InvalidOperationException once CompleteAdding has been called; those
                // responses are dropped.
                packetsToProcess.Add(udpResponse);
            }
            catch (ObjectDisposedException)
            {
                // Safe, worst case, bad threading environment.
                Log.Info("Packet found when collection was closed");
            }
            catch (ArgumentNullException)
            {
                // Should not happen, but do not crash application
                Log.Warn("Packet found when collection was closed");
            }
            catch (InvalidOperationException)
            {
                Log.Info("Error, packet found when collection was closed");
            }
        }

        private async Task ProcessSsdpPacketsToDevicesAsync(
            BlockingCollection<UdpResponse> dataToProcess,
            Action<DiscoveredDevice> progress,
            CancellationToken ct)
        {
            Log.Trace("SSDP packets processor started");
            // Dedup sets are only touched by this single processor loop, so plain HashSets are
            // used; each reported device adds its description host and unique device name.
            HashSet<string> reportedAddresses = new HashSet<string>();
            HashSet<string> reportedServiceNames = new HashSet<string>();
            ConcurrentDictionary<string, DiscoveredSsdpDevice> devicesOnHold
                = new ConcurrentDictionary<string, DiscoveredSsdpDevice>();

            IList<Task> startedTasks = new List<Task>();
            try
            {
                while (!dataToProcess.IsCompleted)
                {
                    // Awaiting each response in turn keeps packet handling sequential, so the
                    // dedup sets see one device at a time.
                    await ProcessUdpResponseAsync(dataToProcess, progress, devicesOnHold, reportedAddresses, reportedServiceNames, startedTasks, ct);
                }
            }
            catch (InvalidOperationException)
            {
                // Safe to ignore, just use the "IsCompleted".

            }
            catch (OperationCanceledException)
            {
                // Safe to ignore, just use the "IsCompleted".
            }
            Log.Info("Waiting for all tasks");
            // Waits for all progress callbacks queued so far before flushing held devices, so held
            // devices are reported after the others.
            await Task.WhenAll(startedTasks);

            Log.Info("Report left over devices");
            // Held devices are reported only now, and only if no device with the same host or name
            // was reported meanwhile. The empty task list means these callbacks are not awaited.
            ReportDevices(devicesOnHold.Values, reportedAddresses, reportedServiceNames, new List<Task>(), progress);
            Log.Info("Left over devices reported");

            // Disposed here, after the loop, so a late Add or CompleteAdding from another thread
            // is handled by the catches in the helpers.
            dataToProcess.Dispose();
        }

        private async Task ProcessUdpResponseAsync(
            BlockingCollection<UdpResponse> dataToProcess, 
            Action<DiscoveredDevice> progress, 
            ConcurrentDictionary<string, DiscoveredSsdpDevice> devicesOnHold, 
            HashSet<string> reportedDeviceAddresses, 
            HashSet<string> reportedDeviceServiceNames,
            IList<Task> startedTasks,
            CancellationToken ct)
        {
            // Take throws OperationCanceledException on cancel, or InvalidOperationException when
            // completed and empty; both end the caller's loop.
            UdpResponse response = dataToProcess.Take(ct);
            SsdpPacket ssdpPacket = packetParser.ParseSearchResponsePacket(response.Buffer);
            if (ssdpPacket == null)
            {
                return;
            }

            string deviceId = GetDeviceId(ssdpPacket);
            string locationHost;
            try
            {
                locationHost = new Uri(ssdpPacket[SsdpHeaders.Location]).Host;
            }
            catch (UriFormatException e)
            {
                Log.Warn("Invalid location header value ({0}) in the ssdp packet, {1}", ssdpPacket[SsdpHeaders.Location], e);
                return;
            }

            // Cheap early skip before downloading the description document for an already reported
            // host or device id.
            if (reportedDeviceAddresses.Contains(locationHost) ||
                reportedDeviceServiceNames.Contains(deviceId))
            {
                return;
            }

            await ProcessPacketAsync(progress, devicesOnHold, reportedDeviceAddresses, reportedDeviceServiceNames, response, ssdpPacket, startedTasks, ct);
        }

        private async Task ProcessPacketAsync(Action<DiscoveredDevice> progress, 
            ConcurrentDictionary<string, DiscoveredSsdpDevice> devicesOnHold, 
            HashSet<string> reportedDeviceAddresses, 
            HashSet<string> reportedDeviceServiceNames, 
            UdpResponse response,
            SsdpPacket ssdpPacket, 
            IList<Task> startedTasks,
            CancellationToken ct)
        {
            try
            {
                // Downloads the description over HTTP; failures surface as SsdpException and drop
                // only this response.
                DiscoveredSsdpDevice device = await packetProcessor.GetSsdpDeviceAsync(ssdpPacket[SsdpHeaders.Location], ct);
                HandleDevice(device, response.Sender, reportedDeviceAddresses, reportedDeviceServiceNames, devicesOnHold, startedTasks, progress);
            }
            catch (SsdpException e)
            {
                // Unusable packet, download location address failed.
                Log.Trace("Downloading from {0}: {1}", ssdpPacket[SsdpHeaders.Location], e.Message);
            }
        }

        private void ReportDevices(
            IEnumerable<DiscoveredSsdpDevice> devices,
            HashSet<string> reportedDeviceAddresses,
            HashSet<string> reportedDeviceServiceNames,
            IList<Task> startedTasks,
            Action<DiscoveredDevice> progress)
        {
            foreach (DiscoveredSsdpDevice device in devices)
            {
                string address = device.DeviceDescriptionAddress.Host;
                string name = device.UniqueDeviceName;

                // A device is reported at most once per host and per unique device name, whichever
                // matches first.
                if (reportedDeviceAddresses.Contains(device.DeviceDescriptionAddress.Host) == false 
                    && reportedDeviceServiceNames.Contains(name) == false)
                {
                    Log.Trace("Found device with SSDP: {0} - {1}", device.Address, device.SerialNumber);
                    reportedDeviceAddresses.Add(address);
                    reportedDeviceServiceNames.Add(name);
                    // Falls back to the description location when the device address is not an
                    // absolute URI, so host and port always come from a valid Uri.
                    if (!Uri.TryCreate(device.Address, UriKind.Absolute, out Uri uri))
                    {
                        Log.Warn("Failed to parse address: {0} of reported device: {1} instead using {2}", device.Address, device.Name, device.DeviceDescriptionAddress);
                        uri = device.DeviceDescriptionAddress;
                    }

                    DiscoveredDevice localDevice = new DiscoveredDevice(
                        device.SerialNumber,
                        uri.Host,
                        (uint)uri.Port,
                        device.Name,
                        this.GetDeviceType(device),                        
                        new AdditionalInformation(
                            device.Manufacturer,
                            device.ModelName,
                            device.DeviceDescriptionAddress,
                            device.AddressBase),
                        null);

                    // The callback runs on the thread pool so a slow consumer does not block
                    // packet processing; the task is kept so the processor can await it.
                    startedTasks.Add(Task.Run(() => progress.Invoke(localDevice)));
                }
            }
        }

        private DeviceType GetDeviceType(DiscoveredSsdpDevice device)
        {
            // First search info whose service equals the device's service type wins; devices
            // matching none are typed as Nas.
            foreach (ISsdpSearchInfo searchInfo in searchInfos)
            {
                if (searchInfo.Service == device.ServiceType)
                {
                    return searchInfo.ValidDeviceType;
                }
            }

            return DeviceType.Nas;
        }

        private void HandleDevice(
            DiscoveredSsdpDevice device,
            IPEndPoint senderEndPoint,
            HashSet<string> reportedAddresses,
            HashSet<string> reportedServiceNames,
            ConcurrentDictionary<string, DiscoveredSsdpDevice> devicesOnHold,
            IList<Task> startedTasks,
            Action<DiscoveredDevice> progress)
        {
            string address = device.DeviceDescriptionAddress.Host;
            string name = device.UniqueDeviceName;
            // Checked again because the same device may have been reported while this description
            // was downloading.
            if (reportedAddresses.Contains(address) || reportedServiceNames.Contains(name))
            {
                return;
            }

            // Expected device address, but reported address does not match, this is likely an abnormal
            // that should unfortunately be reported, but do not have a lead to if the device is really
            // a supported device or not.
            if (LinkLocalIdentifier.IsAddressLinkLocal(address) 
                || HasHostMismatch(device, senderEndPoint)
                || IsSuspiciousDevice(device))
            {
                // Keyed by unique device name, so only the first held copy of a device is kept.
                devicesOnHold.TryAdd(name, device);
                return;
            }

            // A later normal response from the same device replaces any held copy and is reported
            // right away.
            devicesOnHold.TryRemove(name, out _);
            ReportDevices(new[] { device }, reportedAddresses, reportedServiceNames, startedTasks, progress);
        }

        private static bool IsSuspiciousDevice(DiscoveredSsdpDevice device)
        {
            return SuspiciousModelNames.Any(s => device.ModelName.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static bool HasHostMismatch(DiscoveredSsdpDevice device, IPEndPoint senderEndPoint)
        {
            // Compares the description host string with the UDP sender IP, so a hostname in
            // LOCATION also counts as a mismatch.
            return string.Equals(device.DeviceDescriptionAddress.Host, senderEndPoint.Address.ToString(), StringComparison.OrdinalIgnoreCase) == false;
        }

        /// <summary>
        /// Returns the USN unchanged when it equals ST or NT; otherwise strips the service part
        /// after the last "::". Example: "uuid:abc::urn:x:service:y" gives "uuid:abc".
        /// </summary>
        private static string GetDeviceId(SsdpPacket packet)
        {
            // A missing USN leaves usn null, and a null device id is then returned.
            packet.TryGetValue(SsdpHeaders.UniqueServiceName, out string usn);
            if (packet.TryGetValue(SsdpHeaders.SearchTarget, out string nt) ||
                packet.TryGetValue(SsdpHeaders.NotificationTarget, out nt))
            {
                if (string.Compare(nt, usn, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return usn;
                }
            }

            int usnNameSplitIndex = usn?.LastIndexOf(UsnNameSplit, StringComparison.OrdinalIgnoreCase) ?? -1;
            return usnNameSplitIndex < 0 ? usn : usn.Substring(0, usnNameSplitIndex);
        }
    }
}
