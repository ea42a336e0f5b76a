/*
 * Installs ACAP applications on a group of cameras that share one model. The applications already
 * on the group are read once, from the first camera, and that single list is given to every
 * registered plugin. Each plugin is then awaited in turn, so each one gets the whole group, the
 * same list and the password. If the device query fails with a VAPIX error, the plugins get an
 * empty list and installation still goes ahead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Applications;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal class AcapInstallationService : IAcapInstallationService
    { 
        /// <summary>
        /// Plugins run one after another in enumeration order, and an exception from one stops the
        /// ones after it.
        /// </summary>
        private readonly IEnumerable<IAcapInstallationPlugin> acapInstallationPlugins;
        private readonly IAcapService acapService;

        public AcapInstallationService(IEnumerable<IAcapInstallationPlugin> acapInstallationPlugins, IAcapService acapService)
        {
            this.acapInstallationPlugins = acapInstallationPlugins;
            this.acapService = acapService;
        }

        public Task InstallAcapsAsync(IEnumerable<InstallCamera> camerasSameSerial, string password, CancellationToken ct)
        {
            // A null or empty group is rejected here, which is what lets First() below succeed.
            Parameter.RequiresNotNull(camerasSameSerial);
            Parameter.Requires(camerasSameSerial.Any());
            
            return Log.Context(() => AcapInstallationAsync(camerasSameSerial, password, ct));
        }

        private async Task AcapInstallationAsync(IEnumerable<InstallCamera> camerasSameSerial, string password, CancellationToken ct)
        {
            // Only this camera is queried, and its result stands for every camera in the group.
            var tempCamera = camerasSameSerial.First(); // All the devices are the same model, so we just need one. 
            
            Log.Info($"Preparing to install Acaps on {tempCamera}.");
            var installedAcaps = await GetInstalledAcapsAsync(tempCamera, ct);
            
            foreach (var plugin in acapInstallationPlugins)
            {
                await plugin.InstallApplicationAsync(camerasSameSerial, installedAcaps, password, ct);
            }
        }

        private async Task<IEnumerable<CameraApplication>> GetInstalledAcapsAsync(InstallCamera device, CancellationToken ct)
        {
            try
            {
                return await acapService.GetInstalledApplicationsAsync(device.ToDevice(), ct);
            }
            catch (VapixException ex)
            {
                // Only VapixException is caught, and any other failure propagates to the caller.
                // The empty result means the plugins get no installed applications rather than an
                // error.
                Log.Warn($"Failed to list acaps on device {device}. Error {ex}.");
                return Enumerable.Empty<CameraApplication>();
            }
        }
    }
}
