/*
 * Installs, uninstalls and cleans up stream storage on a camera.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage
{
    internal interface IStreamStorageInstallationService
    {
        Task UninstallAsync(Camera camera, CancellationToken ct);

        /// <summary>
        /// Besides the StreamStorageInfo, this takes the camera's action rules and a haveStorage
        /// flag.
        /// </summary>
        Task InstallAsync(Camera camera, StreamStorageInfo streamStorageInfo, IEnumerable<ActionRule> actionRules, bool haveStorage, CancellationToken ct);

        Task CleanupAsync(Camera camera, CancellationToken ct);
    }
}
