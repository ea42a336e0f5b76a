using System.Collections.Generic;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// What the page reads of the wizard run it belongs to: the serial numbers of devices left
    /// partially configured, whose cameras the page offers again. Nothing in the program fills
    /// the list yet, so it stays empty.
    /// </summary>
    internal partial class AddCamerasControlViewModel
    {
        private WizardRun WizardController { get; } = new WizardRun();

        private sealed class WizardRun
        {
            public WizardRunSettings Settings { get; } = new WizardRunSettings();
        }

        private sealed class WizardRunSettings
        {
            public ISet<string> PartiallyConfiguredCameraSerialNumbers { get; } = new HashSet<string>();
        }
    }
}
