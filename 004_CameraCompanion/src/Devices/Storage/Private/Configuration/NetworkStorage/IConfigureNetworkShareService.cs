using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    /// <summary>
    /// The members of ConfigureNetworkShareService that its callers use.
    /// </summary>
    internal interface IConfigureNetworkShareService
    {
        Task<StorageConfiguration> ConfigureNetworkShareAsync(SelectableNvr selectedNvr, IAddNetworkShareWizardDialogViewModel addNetworkShareWizardDialogViewModel, WizardCamera wizardCamera, CancellationToken ct);
    }
}
