/*
 * Post-processes camera install results asynchronously and returns them as a mutable list; takes a
 * cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.SetupWizard.Finish.Private;

internal interface IPostInstallStatusProcessor
{
    Task<List<CameraInstallResult>> ProcessInstallResultAsync(IEnumerable<CameraInstallResult> installResults,
        CancellationToken ct);
}
