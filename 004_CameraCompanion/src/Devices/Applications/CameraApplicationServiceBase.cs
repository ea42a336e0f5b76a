/*
 * Shared install, start, stop, uninstall and installation-state logic for one camera application,
 * named by the subclass's ApplicationName and compared against its BundledApplicationVersion.
 * InstallAndStartAsync first asks GetInstallationStateAsync, which chooses the V2 or V1 listing
 * API from the device's ACAP characteristics. If the application counts as installed it is
 * started; otherwise the package stream named by GetFileNameAsync is uploaded and then started.
 * InstallAndStartAsync and UninstallAsync turn VAPIX failures into CameraApplicationStatus values,
 * while exceptions from StopAsync and a standalone GetInstallationStateAsync reach the caller.
 */
namespace CameraCompanion.Devices.Applications
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.Applications;

    using global::Common.FileSystem;

    using CameraCompanion.Common.Delay;
    using CameraCompanion.Wrappers.Vapix.Application;

    /// <summary>
    /// Base class defining shared functionality for camera applications. For inheriting classes specific per-camera application logic can be added.
    /// </summary>
    public abstract class CameraApplicationServiceBase : ICameraApplicationService
    {
        private readonly IApplicationClientWrapper applicationClientWrapper;
        private readonly IAssemblyResourceLoader assemblyResourceLoader;
        private readonly IAcapCharacteristicsLookup acapCharacteristicsLookup;
        private readonly IDelayService delayService;
        /// <summary>
        /// This fixed ten-second pause follows every removal call that returns, whether its result
        /// was Ok, NotFound or an error.
        /// </summary>
        private readonly TimeSpan postUninstallWaitTime = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Initializes a new instance of class <see cref="CameraApplicationServiceBase"/>.
        /// </summary>
        /// <param name="applicationClientWrapper">Wrapper for the camera Applications API.</param>
        /// <param name="assemblyResourceLoader">Load the specific resource stream for the camera application that should be installed.</param>
        /// <param name="acapCharacteristicsLookup">Provides access to acap file's characteristics.</param>
        /// <param name="delayService">Used to wait a certain time.</param>
        protected CameraApplicationServiceBase(IApplicationClientWrapper applicationClientWrapper, IAssemblyResourceLoader assemblyResourceLoader, IAcapCharacteristicsLookup acapCharacteristicsLookup, IDelayService delayService)
        {
            this.applicationClientWrapper = applicationClientWrapper;
            this.assemblyResourceLoader = assemblyResourceLoader;
            this.acapCharacteristicsLookup = acapCharacteristicsLookup;
            this.delayService = delayService;
        }

        /// <summary>
        /// Gets the name used to reference the application on the camera.
        /// </summary>
        protected abstract string ApplicationName { get; }

        /// <summary>
        /// Gets the version of the acap that is packaged with the Camera Application Companion.
        /// </summary>
        protected abstract Version BundledApplicationVersion { get; }

        /// <inheritdoc/>
        public async Task<CameraApplicationStatus> InstallAndStartAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            try
            {
                // UpdateAvailable is not Installed, so an outdated application falls through to
                // the upload branch and the bundled package is uploaded before starting.
                if (await this.GetInstallationStateAsync(device, ct) == CameraApplicationInstallationState.Installed)
                {
                    return await this.StartApplicationAsync(device, ct);
                }

                // A failed upload returns Error without attempting a start.
                if (await this.UploadApplicationAsync(device, ct) == CameraApplicationStatus.Ok)
                {
                    return await this.StartApplicationAsync(device, ct);
                }

                return CameraApplicationStatus.Error;
            }
            catch (NoContactException noContactException)
            {
                Log.Warn($"No contact with camera: {device.SerialNumber} | Error: {noContactException.Message}");
                return CameraApplicationStatus.NoContact;
            }
            catch (InvalidCredentialsException invalidCredentialsException)
            {
                Log.Warn($"Invalid credentials for camera: {device.SerialNumber} | Error: {invalidCredentialsException.Message}");
                return CameraApplicationStatus.InvalidCredentials;
            }
            catch (VapixException vapixException)
            {
                Log.Warn($"Error communicating with camera: {device.SerialNumber} | Error: {vapixException.Message}");
                return CameraApplicationStatus.Error;
            }
            catch (InvalidOperationException invalidOperationException)
            {
                Log.Warn($"Failed to load application file for: " + this.ApplicationName + ", device: " + device.SerialNumber+ " | Error: " + invalidOperationException.Message);
                return CameraApplicationStatus.Error;
            }
        }

        /// <inheritdoc/>
        public async Task<CameraApplicationStatus> UninstallAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            Log.Info("Uninstalling {0} application on {1}", this.ApplicationName, device);
            ApplicationControlResult removeResult;
            try
            {
                removeResult = await this.applicationClientWrapper.RemoveApplicationAsync(device, this.ApplicationName, ct);

                //// After removing an application it is necessary to wait a number of seconds before starting the application again.
                //// Uploading and starting the application requires that the application is removed.
                await this.delayService.WaitAsync(this.postUninstallWaitTime, ct);
            }
            catch (VapixException ex)
            {
                // CallerMemberName fills in "UninstallAsync" as the method name in the warning
                // text.
                return GetStatusFromVapixException(device, ex);
            }

            // NotFound counts as success, so uninstalling an application that is absent returns
            // Ok.
            return ParseCameraApplicationStatusFromRemoveResult(device, removeResult);
        }

        /// <inheritdoc/>
        public async Task<CameraApplicationStatus> StopAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            Log.Info("Stopping the {0} application on {1}", this.ApplicationName, device);
            // Unlike uninstall, exceptions from the stop call are not caught here and reach the
            // caller.
            var stopResult = await this.applicationClientWrapper.StopApplicationAsync(device, this.ApplicationName, ct);

            return ParseCameraApplicationStatusFromStopResult(device, stopResult);
        }

        /// <inheritdoc />
        public async Task<CameraApplicationInstallationState> GetInstallationStateAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            Log.Info("Checking if the {0} application is installed on {1}", this.ApplicationName, device);

            // Under the default characteristics rule, an embedded development version of 1.2 or
            // higher uses V2, which can also report UpdateAvailable. The V1 path only
            // distinguishes Installed from NotInstalled.
            var acapCharacteristics = await this.acapCharacteristicsLookup.GetAcapCharacteristicsAsync(device, ct);

            if (acapCharacteristics.CanListV2Applications)
            {
                return await this.GetInstallationStateUsingV2ApiAsync(device, ct);
            }

            Log.Info("Fallback to old API.");
            return await this.GetInstallationStateUsingV1ApiAsync(device, ct);
        }

        /// <summary>
        /// Specific application logic for uploading the packaged application to a camera.
        /// </summary>
        /// <param name="device">The device to upload the application to.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        protected virtual async Task<CameraApplicationStatus> UploadApplicationAsync(Device device, CancellationToken ct)
        {
            Log.Info("Uploading the {0} application on {1}", this.ApplicationName, device);
            ApplicationUploadResult result;

            // The resource stream is disposed as soon as the upload call returns, before its
            // result is inspected.
            using (var resourceStream = await this.GetApplicationStreamAsync(device))
            {
                result = await this.applicationClientWrapper.UploadApplicationAsync(device, resourceStream, ct);
            }

            if (result != ApplicationUploadResult.Ok)
            {
                Log.Warn("Failed to upload {0} on {1}, error code {2}", this.ApplicationName, device, result);
                return CameraApplicationStatus.Error;
            }

            return CameraApplicationStatus.Ok;
        }

        /// <summary>
        /// Specific application logic for starting the application on a camera.
        /// </summary>
        /// <param name="device">The device to start the application on.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        protected virtual async Task<CameraApplicationStatus> StartApplicationAsync(Device device, CancellationToken ct)
        {
            Log.Info("Starting {0} application on {1}", this.ApplicationName, device);
            var result = await this.applicationClientWrapper.StartApplicationAsync(device, this.ApplicationName, ct);

            // A result of Starting counts as success alongside Ok, and every other control result
            // maps to Error.
            if (result is ApplicationControlResult.Ok or ApplicationControlResult.Starting)
            {
                Log.Info($"Application started: {result}");
                return CameraApplicationStatus.Ok;
            }

            Log.Warn("Failed to start {0} on {1}, error code {2}", this.ApplicationName, device, result);
            return CameraApplicationStatus.Error;
        }

        /// <summary>
        /// Maps NoContactException and InvalidCredentialsException to their own statuses and any
        /// other VAPIX exception to Error, logging a warning in each case.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "Used to access method being called")]
        private static CameraApplicationStatus GetStatusFromVapixException(Device device, VapixException e, [CallerMemberName] string callerName = "")
        {
            // The doubled braces leave {0} and {1} as format placeholders filled later with device
            // and exception, while callerName is inserted at once. Called from UninstallAsync, the
            // template becomes "on {0} when in UninstallAsync method, {1}".
            var message = $"on {{0}} when in {callerName} method, {{1}}";
            if (e is NoContactException)
            {
                Log.Warn($"No contact {message}", device, e);
                return CameraApplicationStatus.NoContact;
            }

            if (e is InvalidCredentialsException)
            {
                Log.Warn($"Invalid credentials {message}", device, e);
                return CameraApplicationStatus.InvalidCredentials;
            }

            Log.Warn($"Unknown error {message}", device, e);
            return CameraApplicationStatus.Error;
        }

        private async Task<CameraApplicationInstallationState> GetInstallationStateUsingV1ApiAsync(Device device, CancellationToken ct)
        {
            var installedApplications = await this.applicationClientWrapper.ListInstalledApplicationsAsync(device, ct);
            // The name must match exactly and case-sensitively. Versions are not compared, so the
            // V1 path never reports UpdateAvailable.
            var isInstalled = installedApplications.Any(app => app.Name == this.ApplicationName);
            return isInstalled ? CameraApplicationInstallationState.Installed : CameraApplicationInstallationState.NotInstalled;
        }

        private async Task<CameraApplicationInstallationState> GetInstallationStateUsingV2ApiAsync(Device device, CancellationToken ct)
        {
            var installedApplications = await this.applicationClientWrapper.ListInstalledApplicationsV2Async(device, ct);
            // Only the first entry with a matching name is considered.
            var thisApplication = installedApplications.FirstOrDefault(app => app.Name == this.ApplicationName);
            if (thisApplication is null)
            {
                return CameraApplicationInstallationState.NotInstalled;
            }

            var version = TryGetVersion(thisApplication);
            // An unparsable version is reported as Installed rather than UpdateAvailable, so no
            // upload is attempted for it.
            if (version is null)
            {
                return CameraApplicationInstallationState.Installed;
            }

            // For example, an installed 1.2.3 against a bundled 1.3 compares lower on the minor
            // part and gives UpdateAvailable, while an equal or higher version gives Installed.
            return version < this.BundledApplicationVersion ? CameraApplicationInstallationState.UpdateAvailable : CameraApplicationInstallationState.Installed;
        }

        private static Version? TryGetVersion(CameraApplicationV2 application)
        {
            // Hyphens are turned into dots so that "1-4-2" parses as 1.4.2. Version.TryParse needs
            // two to four numeric parts, so "2" fails, and so does "1.2-beta", which becomes
            // "1.2.beta"; both yield null.
            if (Version.TryParse(application.Version.Replace('-', '.'), out var version))
            {
                return version;
            }

            return null;
        }

        private CameraApplicationStatus ParseCameraApplicationStatusFromStopResult(Device device, ApplicationControlResult stopResult)
        {
            // Only Ok counts as success here, so unlike removal, NotFound is reported as an error.
            if (stopResult == ApplicationControlResult.Ok)
            {
                return CameraApplicationStatus.Ok;
            }

            Log.Warn("Failed to stop {0} application on {1}, error code {2}", this.ApplicationName, device, stopResult);
            return CameraApplicationStatus.Error;
        }

        private CameraApplicationStatus ParseCameraApplicationStatusFromRemoveResult(Device device, ApplicationControlResult removeResult)
        {
            if (removeResult is ApplicationControlResult.Ok or ApplicationControlResult.NotFound)
            {
                return CameraApplicationStatus.Ok;
            }

            Log.Warn("Error when removing {0} application on {1}, error code {2}", this.ApplicationName, device, removeResult);
            return CameraApplicationStatus.Error;
        }

        /// <summary>
        /// The caller owns the returned stream and must dispose it; UploadApplicationAsync does so
        /// with a using block.
        /// </summary>
        private async Task<Stream> GetApplicationStreamAsync(Device device)
        {
            var fileName = await this.GetFileNameAsync(device);
            return this.assemblyResourceLoader.GetResourceStreamFromName(fileName);
        }

        /// <summary>
        /// Gets the name of the application package .eap file that needs to be uploaded to the device.
        /// </summary>
        /// <param name="device">The device to which the application should be uploaded.</param>
        /// <returns>The file path/resource name to the .eap package needed.</returns>
        protected abstract Task<string> GetFileNameAsync(Device device);
    }
}
