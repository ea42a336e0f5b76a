/*
 * Configures HTTPS for a set of wizard cameras and updates the cache.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.Https;

internal interface IWizardHttpsConfigurationService
{
    Task ConfigureHttpsAndUpdateCacheAsync(IEnumerable<WizardCamera> wizardCameras);
}
