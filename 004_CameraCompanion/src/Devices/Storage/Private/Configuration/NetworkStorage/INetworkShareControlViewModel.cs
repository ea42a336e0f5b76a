using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using Axis.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Recordings.RecordedVideoProvider;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    /// <summary>
    /// The members of NetworkShareControlViewModel that its callers use.
    /// </summary>
    internal interface INetworkShareControlViewModel : IStorageControlViewModel
    {
        IAsyncCommand ConnectNetworkShareCommand { get; }

        ICommand TroubleshootingCommand { get; }

        ICommand CompanionRecorderWebLinkCommand { get; }

        StorageConfiguration StorageConfiguration { get; }

        string StatusText { get; }

        bool ShowStatusAsLink { get; }

        string UserName { get; }

        string StorageSize { get; }

        string Path { get; }

        string DisplayText { get; }

        bool IsPritaRo { get; }

        bool IsNetworkShareInformationAvailable { get; }

        bool IsNetworkShare { get; }

        bool IsConfigurationOk { get; }

        bool FinishStorageConfiguration();

        bool IsStorageUsed();
    }
}
