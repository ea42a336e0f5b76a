using Autofac.Features.Indexed;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard;
using CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.SetupWizard;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    /// <summary>
    /// The members of NvrStreamStorageControlViewModel that its callers use.
    /// </summary>
    internal interface INvrStreamStorageControlViewModel : IStorageControlViewModel
    {
        ICommand OpenSelectRecorderDialogCommand { get; }

        ICommand TroubleshootingCommand { get; }

        ICommand CompanionRecorderWebLinkCommand { get; }

        Devices.Storage.StreamStorage StreamStorage { get; }

        string StatusText { get; }

        bool ShowStatusAsLink { get; }

        string StorageSize { get; }

        bool HasQuota { get; }

        string DisplayText { get; }

        bool IsConfigurationOk { get; }

        bool? HasStorageOrNull { get; }

        string StorageTitle { get; }

        bool FinishStorageConfiguration();

        bool IsStorageUsed();
    }
}
