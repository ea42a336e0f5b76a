/*
 * Removes a camera by asking every registered remove operation, in parallel, whether it applies,
 * sorting those that do by OperationOrder, and running them one at a time. A failing operation is
 * logged and folded into the result, and the rest still run. Site synchronization and a telemetry
 * event then always follow, and the result is true only if every executed operation and the sync
 * succeeded. The service also helps with NAS credentials: it validates them against the host taken
 * from a share path, and builds default ones from the NAS default user name and the stored
 * password.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;
    using CameraCompanion.Sites.Access.Password;
    using CameraCompanion.Sites.InternetSites;
    using CameraCompanion.Telemetry;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using global::Common.Telemetry;
    using static Axis.Core.Contracts.Parameter;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Service that removes cameras.
    /// </summary>
    internal class RemoveCameraService : IRemoveCameraService
    {
        private readonly IInternetSiteSyncService internetSiteSyncService;
        private readonly INasService nasService;
        private readonly IPasswordService passwordService;
        /// <summary>
        /// The full set of registered steps; each one filters itself through ShouldExecuteAsync.
        /// </summary>
        private readonly IEnumerable<IRemoveCameraOperation> removeOperations;

        public RemoveCameraService(
            IInternetSiteSyncService internetSiteSyncService,
            INasService nasService,
            IPasswordService passwordService,
            IEnumerable<IRemoveCameraOperation> removeOperations)
        {
            this.internetSiteSyncService = internetSiteSyncService;
            this.nasService = nasService;
            this.passwordService = passwordService;
            this.removeOperations = removeOperations;
        }

        /// <inheritdoc />
        public async Task<bool> RemoveCameraAsync(Camera camera, RemoveCameraOptions removeCameraOptions, CancellationToken ct)
        {
            RequiresNotNull(camera);
            RequiresNotNull(removeCameraOptions);

            // Every step is selected before any of them runs, so each decision sees the camera as
            // it was before removal began.
            var operations = await this.GetOperationsToExecuteAsync(camera, removeCameraOptions);
            // These are the names of the selected operations, joined for the log, for example
            // "NetworkShareRemover". An empty selection logs an empty string.
            var operationsToSkip = string.Join(", ", operations.Select(o => o.GetType().Name));
            Log.Info($"Removing {camera} with the options {removeCameraOptions} and executing the " + 
                     $"following operations: {operationsToSkip}.");

            var removeResult = await ExecuteRemoveOperationsAsync(camera, removeCameraOptions, operations, ct);

            if (!removeResult)
            {
                Log.Warn("One of the remove operations did not successfully complete.");
            }

            // The sync runs even when an operation failed, so the site reflects whatever was
            // removed.
            var syncResult = await this.internetSiteSyncService.SynchronizeCurrentSiteAsync(true, ct);

            // The telemetry event is recorded whatever the remove and sync results were.
            TrackRemovedCamera(camera);

            return removeResult && syncResult;
        }

        /// <inheritdoc />
        public Task<NasCommunicationResult> ValidateNasCredentialsAsync(NetworkCredential credentials, string networkSharePath, CancellationToken ct)
        {
            // Validation is done against the host part of the share path, not the full path.
            return this.nasService.ValidateCredentialsAsync(credentials, Private.Convert.ToHost(networkSharePath), ct);
        }

        /// <inheritdoc />
        public async Task<NetworkCredential> GetDefaultCredentialsAsync(string host, CancellationToken ct)
        {
            // The user name comes from the NAS service for the given host, and the password comes
            // from the password service.
            return new NetworkCredential(
                await this.nasService.GetDefaultUserNameAsync(host, ct),
                this.passwordService.Password);
        }

        private static void TrackRemovedCamera(Camera camera)
        {
            // The event carries an id generated from the serial number and the video source index,
            // not the serial number itself.
            var cameraId = TelemetryGuidAnonymizer.GenerateCameraId(camera.SerialNumber, camera.VideoSourceIndex);

            var trackData = TrackData.Create().AddCameraId(cameraId);

            Track.Event(TelemetryCategory.CameraManagement, TelemetryLabel.CameraRemoved, trackData);
        }

        private async Task<IEnumerable<IRemoveCameraOperation>> GetOperationsToExecuteAsync(Camera camera, RemoveCameraOptions removeCameraOptions)
        {
            // Task.WhenAll runs all checks at once, and an exception from any check propagates out
            // of RemoveCameraAsync uncaught. The results sit in a completed array, so enumerating
            // the sorted sequence twice does not run the checks again. OrderBy is stable, so steps
            // with equal order keep their registration order.
            return (await Task.WhenAll(this.removeOperations.Select(
                    async operation => (operation, await operation.ShouldExecuteAsync(camera, removeCameraOptions)))))
                .Where(a => a.Item2)
                .Select(a => a.Item1)
                .OrderBy(o => o.OperationOrder);
        }

        private static async Task<bool> ExecuteRemoveOperationsAsync(
            Camera camera, 
            RemoveCameraOptions removeCameraOptions, 
            IEnumerable<IRemoveCameraOperation> operations, 
            CancellationToken ct)
        {
            // With no selected operations, the result stays true.
            var success = true;

            foreach (var operation in operations)
            {
                bool operationResult;

                // Non-fatal exceptions are logged and count as a failure, and the loop moves on to
                // the next operation.
                try
                {
                    operationResult = await operation.ExecuteAsync(camera, removeCameraOptions, ct);
                }
                catch (Exception e) when (e.IsNotFatal())
                {
                    Log.Warn($"Remove operation {operation.GetType()} for {camera} failed. {e}.");
                    operationResult = false;
                }

                // One failure keeps the result false, even if later operations succeed.
                if (!operationResult)
                {
                    success = false;
                }
            }

            return success;
        }
    }
}
