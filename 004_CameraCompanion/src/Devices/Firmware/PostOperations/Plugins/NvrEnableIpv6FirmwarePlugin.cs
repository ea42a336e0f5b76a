/*
 * NVR post-firmware plugin that asks the IPv6 installation service to prepare the NVR for IPv6
 * storage, without cancellation.
 */
using System.Threading;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using Axis.Core.Contracts;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.PostOperations.Plugins
{
    internal class NvrEnableIpv6FirmwarePlugin : INvrPostFirmwarePlugin
    {
        private readonly INvrIpv6InstallationService nvrIpv6InstallationService;

        public NvrEnableIpv6FirmwarePlugin(INvrIpv6InstallationService nvrIpv6InstallationService)
        {
            this.nvrIpv6InstallationService = nvrIpv6InstallationService;
        }

        public Task ExecuteAsync(Device device)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            return nvrIpv6InstallationService.PrepareNvrForIpv6StorageAsync(device, CancellationToken.None);
        }

        public bool CanExecute(NvrExecutionTrigger trigger)
        {
            // Only NvrDialogUpgraded qualifies; on that trigger this runs with the add-on and
            // HTTPS plugins in injection order.
            return trigger == NvrExecutionTrigger.NvrDialogUpgraded;
        }
    }
}
