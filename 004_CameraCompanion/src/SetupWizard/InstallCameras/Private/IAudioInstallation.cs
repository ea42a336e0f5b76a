/*
 * Installs audio settings on a group of install cameras.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private;
internal interface IAudioInstallation
{
    Task InstallAudioAsync(IEnumerable<InstallCamera> camera);
}
