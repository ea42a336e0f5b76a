/*
 * Uploads, starts, stops, removes and checks one named application on a camera through an
 * application client wrapper, and turns wrapper results and exceptions into a
 * CameraApplicationStatus. Subclasses supply the application name, which is compared with the
 * installed list and passed to start, stop and remove. They also supply a per-device file name,
 * which the resource loader turns into the upload stream. InstallAndStartAsync lists the installed
 * applications, then either starts the application or uploads it and starts it, and maps
 * exceptions to statuses. UninstallAsync maps only Vapix exceptions. StopAsync and
 * IsApplicationInstalledAsync let every exception reach the caller.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Applications;
using CameraCompanion.Wrappers.Vapix.Application;
using Common.FileSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Applications
{
    /// <summary>
    /// CameraApplicationService handles communication with Vapix application's API.
    /// </summary>
    public abstract class CameraApplicationService :
        ICameraApplicationService
    {
        /// <summary>
        /// Carries every camera call: listing, upload, start, stop and remove.
        /// </summary>
        private readonly IApplicationClientWrapper applicationClientWrapper;
        /// <summary>
        /// Turns the subclass's file name into the stream that is uploaded.
        /// </summary>
        private readonly IAssemblyResourceLoader assemblyResourceLoader;

        protected CameraApplicationService(
            IApplicationClientWrapper applicationClientWrapper,
            IAssemblyResourceLoader assemblyResourceLoader)
        {
            this.applicationClientWrapper = applicationClientWrapper;
            this.assemblyResourceLoader = assemblyResourceLoader;
        }

        /// <summary>
        /// Compared by exact string equality with each installed application's Name, so case and
        /// spelling must match what the camera reports.
        /// </summary>
        protected abstract string ApplicationName { get; }

        /// <summary>
        /// Awaited once per upload, before the resource lookup, so the chosen file can depend on
        /// the device.
        /// </summary>
        protected abstract Task<string> GetFileNameAsync(Device device);

        /// <summary>
        /// InstallAndStartAsync implements a decision tree on how to successfully upload and start
        /// the associated application for a device.
        ///
        /// If the application is installed, it will attempt to start it.
        /// If the application is not installed it will attempt to upload and start it.
        /// </summary>
        public async Task<CameraApplicationStatus> InstallAndStartAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            try
            {
                // Checking the installed list first means an application already present is only
                // started and never uploaded again.
                var isApplicationInstalled = await this.IsApplicationInstalledAsync(device, ct);
                if (isApplicationInstalled)
                {
                    return await this.StartApplicationAsync(device, ct);
                }

                // An upload status other than Ok returns Error right away, and no start is
                // attempted.
                var isApplicationUploaded = await UploadApplicationAsync(device, ct) == CameraApplicationStatus.Ok;
                if (isApplicationUploaded)
                {
                    return await StartApplicationAsync(device, ct);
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
            catch (VapixException communicationException)
            {
                Log.Warn($"Error communicating with camera: {device.SerialNumber} | Error: {communicationException.Message}");

                return CameraApplicationStatus.Error;
            }
            catch (InvalidOperationException invalidOperationException)
            {
                Log.Warn($"Failed to load application file for: {this.ApplicationName}, " +
                         $"device: {device.SerialNumber} | Error: {invalidOperationException.Message}");

                return CameraApplicationStatus.Error;
            }
        }

        /// <summary>
        /// UninstallAsync uninstalls the associated application on a device.
        /// </summary>
        public async Task<CameraApplicationStatus> UninstallAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            Log.Info("Uninstalling {0} application on {1}", this.ApplicationName, device);

            // Declared outside the try so that only the remove call is guarded and the result can
            // be parsed after it.
            ApplicationControlResult removeResult;
            try
            {
                removeResult = await this.applicationClientWrapper.RemoveApplicationAsync(device, this.ApplicationName, ct);
            }
            catch (VapixException vapixException)
            {
                // CallerMemberName fills in "UninstallAsync", so the log reads, for example, "No
                // contact on <device> when in UninstallAsync method, <exception>".
                return GetStatusFromVapixException(device, vapixException);
            }

            // A NotFound result counts as Ok, so removing an application that is already absent
            // succeeds.
            return this.ParseCameraApplicationStatusFromRemoveResult(device, removeResult);
        }

        /// <summary>
        /// StopAsync stops the associated application on a device.
        /// </summary>
        public async Task<CameraApplicationStatus> StopAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            Log.Info("Stopping the {0} application on {1}", this.ApplicationName, device);

            // Unlike the other public methods, this call is unguarded, so Vapix and other
            // exceptions reach the caller.
            var stopResult = await this.applicationClientWrapper.StopApplicationAsync(
                device,
                this.ApplicationName, ct);

            // Only Ok maps to Ok. NotFound and every other result map to Error with a warning.
            return ParseCameraApplicationStatusFromStopResult(device, stopResult);
        }

        /// <summary>
        /// IsApplicationInstalledAsync returns true if the application is installed on a device otherwise
        /// it is false.
        /// </summary>
        public async Task<bool> IsApplicationInstalledAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            Log.Info("Checking if the {0} application is installed on {1}", this.ApplicationName, device);

            // Exceptions from listing are not caught here. InstallAndStartAsync catches them when
            // it calls this method.
            var applications = await this.applicationClientWrapper.ListInstalledApplicationsAsync(
                device,
                ct);

            return this.IsApplicationInstalled(applications);
        }

        /// <summary>
        /// UploadApplicationAsync will attempt to upload the application to a device.
        /// </summary>
        protected virtual async Task<CameraApplicationStatus> UploadApplicationAsync(Device device, CancellationToken ct)
        {
            Log.Info("Uploading the {0} application on {1}", this.ApplicationName, device);

            ApplicationUploadResult uploadResult;
            // The using block disposes the resource stream once the upload returns or throws.
            using (var resourceStream = await this.GetApplicationStreamAsync(device))
            {
                uploadResult = await this.applicationClientWrapper.UploadApplicationAsync(
                    device,
                    resourceStream,
                    ct);
            }

            // Any upload result other than Ok is logged with its code and collapsed to Error.
            if (uploadResult != ApplicationUploadResult.Ok)
            {
                Log.Warn("Failed to upload {0} on {1}, error code {2}", this.ApplicationName, device, uploadResult);

                return CameraApplicationStatus.Error;
            }

            return CameraApplicationStatus.Ok;
        }

        /// <summary>
        /// StartApplicationAsync will attempt to start the application on a device.
        /// </summary>
        protected virtual async Task<CameraApplicationStatus> StartApplicationAsync(Device device, CancellationToken ct)
        {
            Log.Info("Starting {0} application on {1}", this.ApplicationName, device);

            var startResult = await this.applicationClientWrapper.StartApplicationAsync(device, this.ApplicationName, ct);
            // NotSupported counts as success, so a camera that reports starting as unsupported
            // still yields Ok.
            if (startResult == ApplicationControlResult.Ok || startResult == ApplicationControlResult.NotSupported)
            {
                return CameraApplicationStatus.Ok;
            }

            Log.Warn("Failed to start {0} on {1}, error code {2}", this.ApplicationName, device, startResult);

            return CameraApplicationStatus.Error;
        }

        private bool IsApplicationInstalled(IEnumerable<CameraApplication> applications)
        {
            // An empty list yields false, which sends InstallAndStartAsync down the upload path.
            return applications.Any(app => app.Name == this.ApplicationName);
        }

        private CameraApplicationStatus ParseCameraApplicationStatusFromStopResult(
            Device device,
            ApplicationControlResult stopResult)
        {
            if (stopResult == ApplicationControlResult.Ok)
            {
                return CameraApplicationStatus.Ok;
            }

            Log.Warn("Failed to stop {0} application on {1}, error code {2}", this.ApplicationName, device, stopResult);

            return CameraApplicationStatus.Error;
        }

        private CameraApplicationStatus ParseCameraApplicationStatusFromRemoveResult(
            Device device,
            ApplicationControlResult removeResult)
        {
            // NotFound is treated as already removed.
            if (removeResult == ApplicationControlResult.Ok || removeResult == ApplicationControlResult.NotFound)
            {
                return CameraApplicationStatus.Ok;
            }

            Log.Warn("Error when removing {0} application on {1}, error code {2}", this.ApplicationName, device, removeResult);
            return CameraApplicationStatus.Error;
        }

        private async Task<Stream> GetApplicationStreamAsync(Device device)
        {
            var applicationFileName = await this.GetFileNameAsync(device);
            return this.assemblyResourceLoader.GetResourceStreamFromName(applicationFileName);
        }

        private static CameraApplicationStatus GetStatusFromVapixException(Device device, VapixException e,
            [CallerMemberName] string callerName = "")
        {
            // {0} is filled with the device and {1} with the exception. Each case prefixes its own
            // label, such as "Invalid credentials on {0} when in ... method, {1}".
            var defaultLogMessage = "on {0} when in " + callerName + " method, {1}";
            switch (e)
            {
                case NoContactException _:
                    Log.Warn("No contact " + defaultLogMessage, device, e);
                    return CameraApplicationStatus.NoContact;
                case InvalidCredentialsException _:
                    Log.Warn("Invalid credentials " + defaultLogMessage, device, e);
                    return CameraApplicationStatus.InvalidCredentials;
                // Any other VapixException subtype maps to Error.
                default:
                    Log.Warn("Unknown error " + defaultLogMessage, device, e);
                    return CameraApplicationStatus.Error;
            }
        }
    }
}
