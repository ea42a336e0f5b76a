/*
 * Routes motion-detection application operations on a device to one of three version-specific
 * services chosen by RecordingType, and answers status and install queries by listing the device's
 * installed applications. InstallAndStartAsync and StopAsync first call CheckStatusAsync and call
 * the delegate only when the application is not already in the wanted state, while UninstallAsync
 * delegates directly. GetInstalledVmdAsync reads a device parameter for the lite variant first,
 * then matches application ids in a fixed priority order. Unsupported recording types are logged
 * and yield Unknown, NotRunning or false instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Applications;
using Axis.Vapix.Parameters.Properties;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd4;
using CameraCompanion.Recordings.MotionDetection.Vmd2;
using CameraCompanion.Wrappers.Vapix.Application;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal class VmdApplicationService : IVmdApplicationService
    {
        /// <summary>
        /// These ids are matched against ApplicationId only in GetInstalledVmdAsync; status and
        /// install checks match on the name strings from TryGetVmdApplicationName instead.
        /// </summary>
        private const string Vmd2ApplicationId = "8546";
        private const string Vmd3ApplicationId = "46396";
        private const string Vmd4ApplicationId = "143440";
        /// <summary>
        /// Compared case-insensitively with the lite-support parameter value, so "YES" also counts
        /// as supported.
        /// </summary>
        private const string Yes = "yes";
        private readonly IVmd2ApplicationService vmd2ApplicationService;
        private readonly IVmd3ApplicationService vmd3ApplicationService;
        private readonly IVmd4ApplicationService vmd4ApplicationService;
        private readonly IApplicationClientWrapper applicationClientWrapper;
        private readonly IAcapCharacteristicsLookup acapCharacteristicsLookup;
        private readonly IParamClientWrapper paramClientWrapper;

        public VmdApplicationService(
            IVmd2ApplicationService vmd2ApplicationService,
            IVmd3ApplicationService vmd3ApplicationService,
            IVmd4ApplicationService vmd4ApplicationService,
            IApplicationClientWrapper applicationClientWrapper,
            IAcapCharacteristicsLookup acapCharacteristicsLookup,
            IParamClientWrapper paramClientWrapper)
        {
            this.vmd2ApplicationService = vmd2ApplicationService;
            this.vmd3ApplicationService = vmd3ApplicationService;
            this.vmd4ApplicationService = vmd4ApplicationService;
            this.applicationClientWrapper = applicationClientWrapper;
            this.acapCharacteristicsLookup = acapCharacteristicsLookup;
            this.paramClientWrapper = paramClientWrapper;
        }

        /// <summary>
        /// Returns Ok without touching the delegate when the status is already Running; otherwise
        /// the version-specific service's result is passed through. For an unsupported type
        /// CheckStatusAsync yields NotRunning, so control reaches the default branch and Unknown is
        /// returned.
        /// </summary>
        public async Task<CameraApplicationStatus> InstallAndStartAsync(Device device, RecordingType recordingType, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            if (await CheckStatusAsync(device, recordingType, ct) == ApplicationStatus.Running)
            {
                return CameraApplicationStatus.Ok;
            }

            switch (recordingType)
            {
                case RecordingType.Vmd2:
                    return await this.vmd2ApplicationService.InstallAndStartAsync(device, ct);
                case RecordingType.Vmd3:
                    return await this.vmd3ApplicationService.InstallAndStartAsync(device, ct);
                case RecordingType.Vmd4:
                    return await this.vmd4ApplicationService.InstallAndStartAsync(device, ct);
                default:
                    Log.Warn($"Could not Start VMD, Invalid recording type: {recordingType}.");
                    return CameraApplicationStatus.Unknown;
            }
        }
        
        /// <summary>
        /// Only Stopped short-circuits here. NotRunning, which CheckStatusAsync also reports when
        /// the application is absent or the listing failed, still leads to the delegate's StopAsync
        /// being called.
        /// </summary>
        public async Task<CameraApplicationStatus> StopAsync(Device device, RecordingType recordingType, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            if (await CheckStatusAsync(device, recordingType, ct) == ApplicationStatus.Stopped)
            {
                return CameraApplicationStatus.Ok;
            }

            switch (recordingType)
            {
                case RecordingType.Vmd2:
                    return await this.vmd2ApplicationService.StopAsync(device, ct);
                case RecordingType.Vmd3:
                    return await this.vmd3ApplicationService.StopAsync(device, ct);
                case RecordingType.Vmd4:
                    return await this.vmd4ApplicationService.StopAsync(device, ct);
                default:
                    Log.Warn($"Could not stop VMD, Invalid recording type: {recordingType}.");
                    return CameraApplicationStatus.Unknown;
            }
        }

        /// <summary>
        /// No status check is made first, and the delegate's task is returned without awaiting; the
        /// default branch wraps Unknown in a completed task so the return type still fits.
        /// </summary>
        public Task<CameraApplicationStatus> UninstallAsync(Device device, RecordingType recordingType, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            switch (recordingType)
            {
                case RecordingType.Vmd2:
                    return this.vmd2ApplicationService.UninstallAsync(device, ct);
                case RecordingType.Vmd3:
                    return this.vmd3ApplicationService.UninstallAsync(device, ct);
                case RecordingType.Vmd4:
                    return this.vmd4ApplicationService.UninstallAsync(device, ct);
                default:
                    Log.Warn($"Could not uninstall VMD, Invalid recording type: {recordingType}.");
                    return Task.FromResult(CameraApplicationStatus.Unknown);
            }
        }

        /// <summary>
        /// Always uses the V2 listing and matches by display name, for example Vmd3 looks for an
        /// entry named "VMD3". A VapixException from the listing is logged and reported as
        /// NotRunning, so callers cannot tell a failed query from a missing application; other
        /// exceptions propagate.
        /// </summary>
        public async Task<ApplicationStatus> CheckStatusAsync(Device device, RecordingType recordingType, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            if (TryGetVmdApplicationName(recordingType, out var applicationName))
            {
                try
                {
                    var installedApplications = await this.applicationClientWrapper.ListInstalledApplicationsV2Async(device, ct);
                    // The name comparison is case-sensitive and the first matching entry wins;
                    // when nothing matches, the null from FirstOrDefault falls through to
                    // NotRunning.
                    return installedApplications.FirstOrDefault(a => a.Name == applicationName)?.Status ?? ApplicationStatus.NotRunning;
                }
                catch (VapixException ex)
                {
                    Log.Info($"Could not list applications running on {device}. {ex}");
                }
            }
            return ApplicationStatus.NotRunning;
        }

        /// <summary>
        /// Unlike CheckStatusAsync, this goes through ListInstalledApplicationNamesAsync, which
        /// picks the V2 or older listing from the device's characteristics, and it does not catch
        /// VapixException.
        /// </summary>
        public async Task<bool> IsApplicationInstalledAsync(
            Device device,
            RecordingType recordingType,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            if (!TryGetVmdApplicationName(recordingType, out var applicationName))
            {
                return false;
            }

            Log.Info("Checking if the {0} application is installed on {1}", applicationName, device);

            var acaps = await ListInstalledApplicationNamesAsync(device, ct);

            return acaps.Any(app => app == applicationName);
        }

        /// <summary>
        /// When the lite parameter reports support, Lite is returned without listing applications
        /// at all. Otherwise one V2 listing is shared by the local functions, and ids are tried in
        /// the order 4, 3, 2, so the highest wins. Example: entries for the 3 and 2 ids give a
        /// count of 2, a warning, and Vmd3.
        /// </summary>
        public async Task<InstalledVmd> GetInstalledVmdAsync(Device device, CancellationToken ct)
        {
            Log.Info($"Determining installed VMD on {device}.");

            if (await (IsVmdLiteSupportedAsync(device, ct)))
            {
                Log.Info($"VMD Lite is installed on {device}.");
                return InstalledVmd.Lite;
            }

            var installedAcaps = await applicationClientWrapper
                .ListInstalledApplicationsV2Async(device, ct)
                .ConfigureAwait(false);

            if (MultipleSupportedVmdsAreInstalled())
            {
                Log.Warn($"Multiple VMD ACAPs installed on {device}. Remove unused VMD ACAP.");
            }

            if (AcapIsInstalled(Vmd4ApplicationId))
            {
                Log.Info($"VMD 4 is installed on {device}.");
                return InstalledVmd.Vmd4;
            }

            if (AcapIsInstalled(Vmd3ApplicationId))
            {
                Log.Info($"VMD 3 is installed on {device}.");
                return InstalledVmd.Vmd3;
            }

            if (AcapIsInstalled(Vmd2ApplicationId))
            {
                Log.Info($"VMD 2 is installed on {device}.");
                return InstalledVmd.Vmd2;
            }

            Log.Info($"No VMD is installed on {device}. VmdLite, Vmd4, Vmd3 and Vmd2 was not installed on the device.");

            return InstalledVmd.None;

            bool AcapIsInstalled(string vmdApplication)
            {
                return installedAcaps.Any(acap => acap.ApplicationId == vmdApplication);
            }

            bool MultipleSupportedVmdsAreInstalled()
            {
                // Counts entries rather than distinct ids, so two entries with the same id also
                // exceed 1 and trigger the warning.
                var installedVmds = installedAcaps.Count(acap =>
                    acap.ApplicationId == Vmd4ApplicationId ||
                    acap.ApplicationId == Vmd3ApplicationId ||
                    acap.ApplicationId == Vmd2ApplicationId);
                return installedVmds > 1;
            }
        }

        /// <summary>
        /// Both branches project to Name, so IsApplicationInstalledAsync compares the same kind of
        /// string whichever listing the device supports. The Select result is lazy and is
        /// enumerated by the caller's Any.
        /// </summary>
        private async Task<IEnumerable<string>> ListInstalledApplicationNamesAsync(Device device, CancellationToken ct)
        {
            var acapCharacteristics = await acapCharacteristicsLookup.GetAcapCharacteristicsAsync(device, ct);

            if (acapCharacteristics.CanListV2Applications)
            {
                var acaps = await applicationClientWrapper
                    .ListInstalledApplicationsV2Async(device, ct);
                return acaps.Select(acap => acap.Name);
            }

            var cameraApplications = await applicationClientWrapper
                .ListInstalledApplicationsAsync(device, ct);

            return cameraApplications.Select(acap => acap.Name);
        }

        /// <summary>
        /// Requests a single parameter; a null value means not supported, and any casing of "yes"
        /// means supported.
        /// </summary>
        private async Task<bool> IsVmdLiteSupportedAsync(Device device, CancellationToken ct)
        {
            Log.Info($"Retrieving VMD Lite support for {device}.");
            IReadOnlyCollection<string> properties = new List<string>
            {
                Motion.VMDLite,
            };
            var parameters = await this.paramClientWrapper.GetParametersAsync(device, properties, ct);
            var parameterValue = parameters[Motion.VMDLite];
            var isSupported = parameterValue != null && parameterValue.EqualsIgnoreCase(Yes);
            Log.Info($"VMD Lite support for {device}: {isSupported}.");
            return isSupported;
        }

        /// <summary>
        /// Gives the application name used for name-based lookups of each supported type. Other
        /// types set null and return false, which callers turn into NotRunning or false; this is
        /// logged only at debug level.
        /// </summary>
        private static bool TryGetVmdApplicationName(RecordingType recordingType, out string applicationName)
        {
            switch(recordingType)
            {
                case RecordingType.Vmd2:
                    applicationName = "VideoMotionDetection";
                    return true;
                case RecordingType.Vmd3:
                    applicationName = "VMD3";
                    return true;
                case RecordingType.Vmd4:
                    applicationName = "vmd";
                    return true;
                default:
                    Log.Debug($"Could not parse VMD application name, Invalid recording type: {recordingType}.");
                    applicationName = null;
                    return false;
            }
        }
    }
}
