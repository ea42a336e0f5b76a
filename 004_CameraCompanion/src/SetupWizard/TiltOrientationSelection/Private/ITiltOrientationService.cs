/*
 * Declares an async, cancellable lookup of the tilt orientation devices left unset among a set of
 * wizard cameras.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.TiltOrientationSelection.Private {
    internal interface ITiltOrientationService {
        Task<IEnumerable<TiltOrientationDevice>> GetUnsetDevicesAsync(IEnumerable<WizardCamera> cameras, CancellationToken ct);
    }
}
