using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.RemoteAccess;
using Axis.RemoteAccess.Connection;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.RemoteAccess.Certificates;
using CameraCompanion.RemoteAccess.Installation;
using CameraCompanion.RemoteAccess.Installation.Acap;
using CameraCompanion.RemoteAccess.Installation.Addons;

namespace CameraCompanion.RemoteAccess.Private
{
    /// <summary>
    /// Runs the add-on upgrade for the site's recorders and the ACAP upgrade (with the program's
    /// application certificate) for every other device, then folds the statuses into one result:
    /// a client that must be upgraded or an incompatible remote device first, then cancel, then
    /// any failure; only when every device is up to date the upgrade counts as finished.
    /// </summary>
    internal class RemoteAccessUpgradeService : IRemoteAccessUpgradeService
    {
        private readonly IAcapUpgradeService acapUpgradeService;
        private readonly IAddonUpgradeService addonUpgradeService;
        private readonly IApplicationCertificateService applicationCertificateService;
        private readonly INvrService nvrService;

        public RemoteAccessUpgradeService(IAcapUpgradeService acapUpgradeService, IAddonUpgradeService addonUpgradeService,
            IApplicationCertificateService applicationCertificateService, INvrService nvrService)
        {
            this.acapUpgradeService = acapUpgradeService;
            this.addonUpgradeService = addonUpgradeService;
            this.applicationCertificateService = applicationCertificateService;
            this.nvrService = nvrService;
        }

        public async Task<RemoteAccessUpgradeResult> UpgradeRemoteAccessApplicationAsync(IEnumerable<Device> devices, CancellationToken ct)
        {
            Parameter.RequiresNotNull(devices);

            var statuses = new List<ApplicationUpgradeStatus>();
            CertificateData certificateData = null;
            foreach (var device in devices)
            {
                if (ct.IsCancellationRequested)
                {
                    statuses.Add(ApplicationUpgradeStatus.Canceled);
                    break;
                }

                if (nvrService.TryGetDevice(device.SerialNumber, out _))
                {
                    statuses.Add(await addonUpgradeService.UpgradeAddonAsync(device, ct));
                    continue;
                }

                certificateData = certificateData ?? new CertificateData(
                    await applicationCertificateService.GetApplicationCertificateAsync(ct),
                    new ConcurrentDictionary<DeviceSerialNumber, DeviceCertificate>(),
                    null);
                statuses.Add(await acapUpgradeService.UpgradeAcapAsync(device, certificateData, ct));
            }

            var result = ToResult(statuses);
            Log.Info("Remote access application upgrade: {0} ({1})", result, string.Join(", ", statuses));
            return result;
        }

        private static RemoteAccessUpgradeResult ToResult(IReadOnlyCollection<ApplicationUpgradeStatus> statuses)
        {
            if (statuses.Contains(ApplicationUpgradeStatus.ClientUpgradeNeeded))
            {
                return RemoteAccessUpgradeResult.ClientUpgradeNeeded;
            }

            if (statuses.Contains(ApplicationUpgradeStatus.FailedToUpgradeIncompatibleRemoteCamera))
            {
                return RemoteAccessUpgradeResult.ApplicationIncompatibleAndRemote;
            }

            if (statuses.Contains(ApplicationUpgradeStatus.Canceled))
            {
                return RemoteAccessUpgradeResult.CanceledByUser;
            }

            return statuses.All(s => s == ApplicationUpgradeStatus.NoNeedToUpgrade || s == ApplicationUpgradeStatus.UpgradedSuccessfully)
                ? RemoteAccessUpgradeResult.FinishedNeedsCameraReboot
                : RemoteAccessUpgradeResult.FailedOrUnattended;
        }
    }
}
