/*
 * Builds the view of one NVR that the storage selector uses. It reads three things in turn: the
 * storage devices already on the NVR, the devices connected to its switch, and its system
 * capabilities. It packs them, with the device and a display name, into a SelectableNvr. If any of
 * these reads fails with an NVR or VAPIX error, it logs a warning and returns null so the caller
 * can skip that NVR.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Devices.Nvr.ConnectedDevices;
using CameraCompanion.Devices.Nvr.System;
using CameraCompanion.Devices.Storage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;
using INvrStorageService = CameraCompanion.Devices.Storage.Nvr.INvrStorageService;
using CameraCompanion.Sites;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Private
{
    internal class SelectableNvrProvider : ISelectableNvrProvider
    {
        private readonly INvrStorageService nvrStorageService;
        private readonly Devices.Nvr.ConnectedDevices.INvrConnectedDevicesService nvrConnectedDevicesService;
        private readonly INvrSystemService nvrSystemService;

        public SelectableNvrProvider(INvrStorageService nvrStorageService, Devices.Nvr.ConnectedDevices.INvrConnectedDevicesService nvrConnectedDevicesService, INvrSystemService nvrSystemService)
        {
            this.nvrStorageService = nvrStorageService;
            this.nvrConnectedDevicesService = nvrConnectedDevicesService;
            this.nvrSystemService = nvrSystemService;
        }

        /// <summary>
        /// Requires a device and a non-blank name. Any exception type other than the two caught
        /// below reaches the caller.
        /// </summary>
        public async Task<SelectableNvr> TryGetSelectableNvrAsync(Device device, string nvrName, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(nvrName);

            try
            {
                // The three reads run one after another, so one failure stops the rest and no
                // partly filled SelectableNvr is returned.
                var existingDevicesOnNvr = await nvrStorageService.ListStorageDevicesAsync(device, ct);
                var devicesConnectedToSwitch = await nvrConnectedDevicesService.GetDevicesAsync(device, ct);
                var capabilities = await nvrSystemService.GetCapabilitiesAsync(device, ct);

                // The lists are materialised with ToList here, so the SelectableNvr holds a fixed
                // list rather than a lazy sequence.
                return new SelectableNvr(
                    device,
                    nvrName,
                    existingDevicesOnNvr.ToList(),
                    devicesConnectedToSwitch.ToList(),
                    capabilities);
            }
            catch (NvrException e)
            {
                // A null result tells the selector to leave this NVR out of the list of choices.
                Log.Warn($"Failed to contact NVR {device}. {e}");
                return null;
            }
            catch (VapixException e)
            {
                // VAPIX failures are treated the same as NVR failures: the warning is logged and
                // the NVR is skipped.
                Log.Warn($"Failed to contact NVR {device}. {e}");
                return null;
            }
        }
    }
}
