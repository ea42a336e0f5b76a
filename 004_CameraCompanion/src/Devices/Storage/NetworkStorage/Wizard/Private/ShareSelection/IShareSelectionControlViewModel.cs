using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.Storage.NetworkStorage.ListShares;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareCredentials;
using CameraCompanion.Properties;
using Common.Help;
using Common.OS;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareSelection
{
    /// <summary>
    /// The members of ShareSelectionControlViewModel that its callers use.
    /// </summary>
    internal interface IShareSelectionControlViewModel : IWizardPage
    {
        RelayCommandAsync ListNetworkSharesCommand { get; }

        RelayCommandAsync DoubleClickNetworkShareCommand { get; }

        RelayCommandAsync OpenNetworkStoragePageCommand { get; }

        string NetworkShareName { get; set; }

        IEnumerable<string> NetworkShareNames { get; }

        ListSharesStatus ListShareStatus { get; set; }

        NetworkShareStatus ShareTestStatus { get; set; }

        Visibility NoSharesVisibility { get; }

        Visibility RefreshVisibility { get; }

        Visibility TestProgressVisibility { get; }

        Visibility ValidationTextVisibility { get; }

        string ShareTestStatusText { get; }

        string ListSharesStatusText { get; }

        string ProgressText { get; }

        bool CanSelect { get; }
    }
}
