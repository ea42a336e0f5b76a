/*
 * Moves a camera from an older motion-detection application to a newer one.
 * UpgradeToLatestSupportedVmdAsync skips cameras without VMD3 or VMD4 support and cameras already
 * at their best version. It then goes one step: VMD1 or VMD2 to VMD3, or VMD3 to VMD4, converting
 * action rules and configuration only after the new version installs and starts. VapixExceptions
 * from that step are logged, not thrown. UpgradeVmd3ToVmd4Async is also public, and it ends by
 * uninstalling or stopping VMD3 and waiting five seconds.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Common.Delay;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.SetupWizard.InstallCameras;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal class VmdUpgradeService : IVmdUpgradeService
    {
        private readonly IVmdApplicationService vmdApplicationService;
        private readonly IConvertActionRulesService convertActionRulesService;
        private readonly IDelayService delayService;

        public VmdUpgradeService(IVmdApplicationService vmdApplicationService, IConvertActionRulesService convertActionRulesService, IDelayService delayService)
        {
            this.vmdApplicationService = vmdApplicationService;
            this.convertActionRulesService = convertActionRulesService;
            this.delayService = delayService;
        }

        public async Task UpgradeToLatestSupportedVmdAsync(InstallCamera camera, InstalledVmdVersion latestInstalledVersion, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            // A camera with neither VMD3 nor VMD4 support, such as a VMD2-only camera, is left as
            // it is.
            if (!IsUpgradeSupported(camera))
            {
                Log.Info("VMD upgrade not supported on {0}", camera);
                return;
            }

            // For example, a VMD4-capable camera with VMD2 installed needs an upgrade, but one
            // call only takes it to VMD3, not to VMD4.
            if (!IsUpgradeNeeded(camera, latestInstalledVersion))
            {
                Log.Info("VMD already using latest supported version {0} on {1}", latestInstalledVersion, camera);
                return;
            }

            try
            {
                await TryUpgradeVmdAsync(camera, latestInstalledVersion, ct);
            }
            catch (VapixException ex)
            {
                // Failures in the upgrade step are only logged, so the caller carries on as if the
                // upgrade had completed.
                Log.Warn("Failed to upgrade VMD {0}, {1}", camera, ex);
            }
        }

        /// <summary>
        /// convertConfig chooses whether VMD3 configuration and action rules are converted to VMD4;
        /// VMD3 is removed either way once VMD4 runs.
        /// </summary>
        public async Task UpgradeVmd3ToVmd4Async(InstallCamera camera, bool convertConfig, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            CameraApplicationStatus installationStatus = await vmdApplicationService.InstallAndStartAsync(camera.ToDevice(), RecordingType.Vmd4, ct);
            // A failed VMD4 install returns early, leaving VMD3 installed and nothing converted.
            if (installationStatus != CameraApplicationStatus.Ok)
            {
                Log.Warn($"Failed to install and start VMD 4 application. {camera.ToDevice()}, " +
                    $"Result: {installationStatus}");
                return;
            }

            if (convertConfig)
            {
                await convertActionRulesService.ConvertVmd3ConfigurationAndActionRulesToVmd4Async(camera.ToDevice(), camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, ct);
            }

            await UninstallVmd3Async(camera.ToDevice(), ct);
        }

        private async Task TryUpgradeVmdAsync(InstallCamera camera, InstalledVmdVersion latestInstalledVersion, CancellationToken ct)
        {
            Log.Info("Checking if upgrade of VMD is needed on {0}", camera);
            switch (latestInstalledVersion)
            {
                // Reached only with None, which leads to a warning and no change.
                case InstalledVmdVersion.None:
                    Log.Warn("Attempting to upgrade VMD, with no currently installed version {0}", camera);
                    break;
                case InstalledVmdVersion.Vmd1:
                    Log.Info("Upgrading from VMD 1 to VMD 3 on {0}", camera);
                    await UpgradeVmd1ToVmd3Async(camera, ct);
                    break;
                case InstalledVmdVersion.Vmd2:
                    Log.Info("Upgrading from VMD 2 to VMD 3 on {0}", camera);
                    await UpgradeVmd2ToVmd3Async(camera, ct);
                    break;
                case InstalledVmdVersion.Vmd3:
                    Log.Info("Upgrading from VMD 3 to VMD 4 on {0}", camera);
                    await UpgradeVmd3ToVmd4Async(camera, true, ct);
                    break;
            }
        }

        private async Task UninstallVmd3Async(Device device, CancellationToken ct)
        {
            CameraApplicationStatus uninstallVmd3Result = await vmdApplicationService.UninstallAsync(device, RecordingType.Vmd3, ct);
            if (uninstallVmd3Result != CameraApplicationStatus.Ok)
            {
                Log.Warn($"Failed to uninstall VMD 3 application. {device}, Result: {uninstallVmd3Result}");

                // If uninstalling fails, VMD3 is at least stopped. A VapixException from stopping
                // is logged, but one thrown by UninstallAsync itself propagates.
                try
                {
                    Log.Info($"Stopping the VMD 3 application on: {device}");
                    if (await vmdApplicationService.StopAsync(device, RecordingType.Vmd3, ct) != CameraApplicationStatus.Ok)
                    {
                        Log.Warn($"Failed to stop VMD 3 application on: {device}.");
                    }
                }
                catch (VapixException ex)
                {
                    Log.Warn($"Failed to stop VMD 3 application on: {device}. Error: {ex.Message}");
                }
            }

            // The five-second wait runs after both a successful and a failed uninstall, and it
            // goes through the injected delay service.
            await delayService.WaitAsync(TimeSpan.FromSeconds(5), ct);
        }

        private async Task UpgradeVmd1ToVmd3Async(InstallCamera camera, CancellationToken ct)
        {
            CameraApplicationStatus installationStatus = await vmdApplicationService.InstallAndStartAsync(camera.ToDevice(), RecordingType.Vmd3, ct);
            if (installationStatus != CameraApplicationStatus.Ok)
            {
                // A failed VMD3 install ends quietly, without converting the VMD1 action rules.
                return;
            }

            await convertActionRulesService.ConvertVmd1ActionRulesToVmd3Async(camera.ToCamera(), camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, ct);
        }

        private async Task UpgradeVmd2ToVmd3Async(InstallCamera camera, CancellationToken ct)
        {
            CameraApplicationStatus installationStatus = await vmdApplicationService.InstallAndStartAsync(camera.ToDevice(), RecordingType.Vmd3, ct);
            if (installationStatus != CameraApplicationStatus.Ok)
            {
                return;
            }

            // VMD2 is uninstalled before its configuration is converted, and the uninstall result
            // is not checked.
            await vmdApplicationService.UninstallAsync(camera.ToDevice(), RecordingType.Vmd2, ct);
            await convertActionRulesService.ConvertVmd2ConfigurationAndActionRulesToVmd3Async(camera.ToCamera(), camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, ct);
        }

        private static bool IsUpgradeSupported(InstallCamera camera)
        {
            return camera.DeviceCapabilities.HasVmd3Support || camera.DeviceCapabilities.HasVmd4Support;
        }

        private static bool IsUpgradeNeeded(InstallCamera camera, InstalledVmdVersion latestInstalledVersion)
        {
            // VMD4 support takes precedence, so any installed version other than Vmd4 counts as
            // needing an upgrade.
            if (camera.DeviceCapabilities.HasVmd4Support)
            {
                return latestInstalledVersion != InstalledVmdVersion.Vmd4;
            }
            else
            {
                // For a VMD3-only camera, only a version other than Vmd3 needs an upgrade; for
                // example, Vmd2 gives true and Vmd3 gives false.
                return camera.DeviceCapabilities.HasVmd3Support && latestInstalledVersion != InstalledVmdVersion.Vmd3;
            }
        }
    }
}
