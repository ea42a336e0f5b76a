/*
 * Chooses and sets up storage for a set of wizard cameras using a suggested password, and returns
 * a camera sequence.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage
{
    public interface IStorageSetupService
    {
        Task<IEnumerable<WizardCamera>> DetermineAndSetupStorageAsync(IEnumerable<WizardCamera> allCameras, string suggestedPassword, CancellationToken ct);
    }
}
