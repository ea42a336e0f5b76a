/*
 * Runs NVR lookups through the general discovery service, each bounded by an eight-second limit. A
 * full search gathers callback results into a bag and keeps only the first device per identifier.
 * A single-address lookup accepts only PritaRo devices. The refresh call runs a Bonjour-only
 * search and ignores what it finds.
 */
namespace CameraCompanion.Devices.Discovery.Private
{
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;

    internal class NvrDiscoveryService : INvrDiscoveryService
    {
        private readonly IDiscoveryService discoveryService;

        /// <summary>
        /// Used as the cancel delay for both searches and as the timeout passed to the
        /// single-address lookup.
        /// </summary>
        private static readonly TimeSpan CancelDiscoverySearchTimeout = TimeSpan.FromSeconds(8);

        public NvrDiscoveryService(IDiscoveryService discoveryService)
        {
            this.discoveryService = discoveryService;
        }

        public async Task<IReadOnlyCollection<DiscoveredDevice>> GetNvrDevicesAsync(CancellationToken ct)
        {
            // The bag can take adds from several threads at once.
            var discoveredNvrs = new ConcurrentBag<DiscoveredDevice>();

            // The linked source is cancelled by either the caller's token or the timeout,
            // whichever comes first. It is disposed once the awaited search finishes.
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                cts.CancelAfter(CancelDiscoverySearchTimeout);
                // Asks for both Bonjour and SSDP results, so a device reported by both protocols
                // passes through the duplicate check below.
                await discoveryService.GetNvrDevicesAsync(device =>
                                                   {
                                                       NvrDevicesDiscovered(device, discoveredNvrs);
                                                   },
                                                   DiscoveryTypes.Bonjour | DiscoveryTypes.Ssdp,
                                                   cts.Token);
            }

            return discoveredNvrs;
        }

        public async Task<DiscoveredDevice> TryFindNvrDeviceAsync(string address)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address);

            var discoveredNvr = await discoveryService.TryFindDeviceAsync(address, CancelDiscoverySearchTimeout);
            // A null result means no device answered at that address within the timeout.
            if (discoveredNvr == null)
            {
                Log.Warn($"Expected to find an ACR but found no device on address {address}");
                return null;
            }

            // A device of any other type at that address is rejected with null and a warning
            // rather than an exception.
            if (discoveredNvr.DeviceType != DeviceType.PritaRo)
            {
                Log.Warn($"Expected to find an PRITARO but found {discoveredNvr}");
                return null;
            }

            return discoveredNvr;
        }

        public async Task UpdateCachesWithBonjourDiscoveryAsync(CancellationToken ct)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                cts.CancelAfter(CancelDiscoverySearchTimeout);
                // The callback discards every device. The method only waits for a Bonjour search
                // bounded like the one above.
                await discoveryService.GetNvrDevicesAsync(_ => { }, DiscoveryTypes.Bonjour, cts.Token);
            }
        }

        private static void NvrDevicesDiscovered(DiscoveredDevice discoveredDevice, ConcurrentBag<DiscoveredDevice> discoveredNvrs)
        {
            Log.Debug($"Found nvr device. {discoveredDevice}");

            // Each new result is scanned against the whole bag, so the first device seen per
            // identifier wins and later ones are dropped.
            if (discoveredNvrs.Any(c => c.Identifier == discoveredDevice.Identifier))
            {
                return;
            }

            discoveredNvrs.Add(discoveredDevice);
        }
    }
}
