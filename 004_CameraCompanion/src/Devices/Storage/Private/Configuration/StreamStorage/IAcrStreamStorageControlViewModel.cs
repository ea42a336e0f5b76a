using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard;
using CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume;
using Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Input;
using System;

namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    /// <summary>
    /// The members of AcrStreamStorageControlViewModel that its callers use.
    /// </summary>
    internal interface IAcrStreamStorageControlViewModel : IStorageControlViewModel
    {
        ICommand OpenSelectRecorderDialogCommand { get; }

        ICommand TroubleshootingCommand { get; }

        ICommand CompanionRecorderWebLinkCommand { get; }

        Devices.Storage.StreamStorage StreamStorage { get; }

        string StatusText { get; }

        bool ShowStatusAsLink { get; }

        string StorageSize { get; }

        string DisplayText { get; }

        bool IsConfigurationOk { get; }

        bool? HasStorageOrNull { get; }

        bool FinishStorageConfiguration();

        bool IsStorageUsed();
    }
}
