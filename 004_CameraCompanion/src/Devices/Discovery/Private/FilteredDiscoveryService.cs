/*
 * Adds two filters on top of the base discovery service before a found device is reported. First
 * the device's IPv4 address must pass the address range filter. Then the device must still have
 * video ports not yet added as cameras. Only a device that passes both is handed to the callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Discovery.Private.Bonjour;
using CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery;

namespace CameraCompanion.Devices.Discovery.Private
{
    internal class FilteredDiscoveryService : DiscoveryService, IFilteredDiscoveryService
    {
        private readonly IAddressRangeFilter addressRangeFilter;
        private readonly IExistingDeviceFilter existingDeviceFilter;

        public FilteredDiscoveryService(IAddressRangeFilter addressRangeFilter,
                                        IExistingDeviceFilter existingDeviceFilter,
                                        ISsdpService ssdpService,
                                        IBonjourService bonjourService,
                                        ISerialNumberFilter serialNumberFilter)
            : base(addressRangeFilter, ssdpService, bonjourService, serialNumberFilter)
        {
            // The address range filter is passed to the base class and also kept here, because
            // this override needs it directly.
            this.addressRangeFilter = addressRangeFilter;
            this.existingDeviceFilter = existingDeviceFilter;
        }

        protected override async Task ReportFilteredDeviceAsync(DiscoveredDevice device, Action<DiscoveredDevice> deviceFoundAction, CancellationToken ct)
        {
            try
            {
                // The cheap local address check runs first, so the network query in the next step
                // is only made for allowed addresses.
                bool isValid = addressRangeFilter.IsAllowed(device.Ipv4Address);

                if (isValid)
                {
                    isValid = await existingDeviceFilter.HasMoreVideoPortsToAddAsync(device.Identifier, ct);
                }

                if (isValid)
                {
                    deviceFoundAction.Invoke(device);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is logged and swallowed, so a cancelled search just stops reporting
                // this device instead of faulting the caller.
                Axis.Core.Logging.Log.Info("Search was canceled.");
            }
        }
    }
}
