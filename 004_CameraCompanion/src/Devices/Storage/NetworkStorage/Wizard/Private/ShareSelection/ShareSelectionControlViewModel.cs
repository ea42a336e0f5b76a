/*
 * Drives a wizard page that lists the shares on a network storage device, lets the user pick one
 * and, before moving on, has cameras try to reach it. ApplyConfigurationResultAsync must run
 * first: it either marks the page skipped or stores the credentials, cameras, device and admin
 * page address that listing, testing and AppendConfigurationResult later read. The listing status
 * and the test status feed every visibility, text and navigation property. Each status setter runs
 * the shares-found callback and raises change notice for all properties, so the view refreshes
 * whenever either status changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.Storage.NetworkStorage.ListShares;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareCredentials;
using CameraCompanion.Properties;
using Common.Help;
using Common.OS;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareSelection
{
    internal class ShareSelectionControlViewModel : NetworkShareWizardPage, IShareSelectionControlViewModel
    {
        private readonly IListSharesClient listSharesClient;
        private readonly INetworkShareTester networkShareTester;
        private readonly INetworkShareNameSetting shareNameSetting;
        private readonly IShell shell;
        /// <summary>
        /// Required non-null by the constructor; run on every status change and again after a
        /// successful listing.
        /// </summary>
        private readonly Action sharesFoundAction;

        private INetworkStorageDeviceViewModel storageDevice;
        private IEnumerable<IWizardStorageCameraViewModel> camerasToTest;
        private string discoveryUserName;
        private string discoveryPassword;
        private string storagePagePath;
        /// <summary>
        /// Stays null until the first share test, and only TestNetworkShareAsync assigns it, so
        /// Cancel never reaches a share listing.
        /// </summary>
        private CancellationTokenSource cancellationSource;

        public ShareSelectionControlViewModel(
            IListSharesClient listSharesClient, 
            INetworkShareTester networkShareTester,
            INetworkShareNameSetting shareNameSetting,
            IShell shell, 
            Func<Task> navigateTriggeredAction, 
            Action sharesFoundAction)
        {
            // Only these two delegates are checked; the other dependencies are stored as given.
            Parameter.RequiresNotNull(navigateTriggeredAction);
            Parameter.RequiresNotNull(sharesFoundAction);

            this.listSharesClient = listSharesClient;
            this.networkShareTester = networkShareTester;
            this.shareNameSetting = shareNameSetting;
            this.shell = shell;
            this.sharesFoundAction = sharesFoundAction;

            this.ListNetworkSharesCommand = new RelayCommandAsync(this.ListSharesAsync);
            // Double-clicking a share runs the caller's navigation delegate directly; this class
            // does not read which share was clicked.
            this.DoubleClickNetworkShareCommand = new RelayCommandAsync(navigateTriggeredAction);
            this.OpenNetworkStoragePageCommand = new RelayCommandAsync(this.OpenNetworkStoragePageAsync);

            // Starts empty so the Any() check in NoSharesVisibility has a list to test before any
            // configuration arrives.
            this.NetworkShareNames = new List<string>();
        }

        public RelayCommandAsync ListNetworkSharesCommand { get; }

        public RelayCommandAsync DoubleClickNetworkShareCommand { get; }

        public RelayCommandAsync OpenNetworkStoragePageCommand { get; }

        public string NetworkShareName
        {
            get => Get<string>();
            set => Set(value);
        }

        public IEnumerable<string> NetworkShareNames
        {
            get => Get<IEnumerable<string>>();
            private set => Set(value);
        }

        public ListSharesStatus ListShareStatus
        {
            get => Get<ListSharesStatus>();
            // The value is stored before the callback and the full notification run, so both see
            // the new status; setting Working, for example, hides the refresh control and shows
            // the progress area in one refresh.
            set
            {
                Set(value);
                this.sharesFoundAction();
                NotifyAllPropertiesChanged();
            }
        }

        public NetworkShareStatus ShareTestStatus
        {
            get => Get<NetworkShareStatus>();
            set
            {
                Set(value);
                this.sharesFoundAction();
                NotifyAllPropertiesChanged();
            }
        }

        public Visibility NoSharesVisibility
            => !this.NetworkShareNames.Any() && this.ListShareStatus != ListSharesStatus.Working ? Visibility.Visible : Visibility.Collapsed;

        public Visibility RefreshVisibility
            => this.ShareTestStatus == NetworkShareStatus.Working || this.ListShareStatus == ListSharesStatus.Working ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Uses Hidden rather than Collapsed, so the progress area keeps its layout space when
        /// idle.
        /// </summary>
        public Visibility TestProgressVisibility
            => this.ShareTestStatus == NetworkShareStatus.Working || this.ListShareStatus == ListSharesStatus.Working ? Visibility.Visible : Visibility.Hidden;

        public Visibility ValidationTextVisibility
            => !string.IsNullOrEmpty(this.ShareTestStatusText) && this.ListShareStatus != ListSharesStatus.Working ? Visibility.Visible : Visibility.Collapsed;

        public string ShareTestStatusText
        {
            get
            {
                // Statuses that are not test failures fall back to the listing text, so one
                // property carries both error sources; Ok with listing status NoContact yields the
                // no-contact message.
                switch (this.ShareTestStatus)
                {
                    case NetworkShareStatus.Default:
                    case NetworkShareStatus.Working:
                    case NetworkShareStatus.Ok:
                    case NetworkShareStatus.Canceled:
                        return this.ListSharesStatusText;
                    case NetworkShareStatus.GeneralError:
                        return Resources.ShareTestStatus_GeneralError;
                    case NetworkShareStatus.ContactError:
                        return Resources.ShareTestStatus_ContactError;
                    case NetworkShareStatus.MountError:
                        return Resources.ShareTestStatus_MountError;
                    case NetworkShareStatus.ReadError:
                        return Resources.ShareTestStatus_ReadError;
                    case NetworkShareStatus.WriteError:
                        return Resources.ShareTestStatus_WriteError;
                    default:
                        Log.Error("Unknown share creation status: {0}", this.ShareTestStatus);
                        return string.Empty;
                }
            }
        }

        public string ListSharesStatusText
        {
            get
            {
                // Unknown, Working, Successful and any other value give an empty string, which
                // keeps ValidationTextVisibility collapsed.
                switch (this.ListShareStatus)
                {
                    case ListSharesStatus.NoContact:
                        return Resources.ListShares_NoContact;
                    case ListSharesStatus.WrongUserNamePassword:
                        return Resources.ListShares_WrongUserNamePassword;
                    case ListSharesStatus.GeneralError:
                        return Resources.ListShares_GeneralError;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Every test state other than Working, including idle while a listing runs, shows the
        /// refreshing text.
        /// </summary>
        public string ProgressText
            => this.ShareTestStatus != NetworkShareStatus.Working
                ? Resources.ShareSelection_Refreshing
                : Resources.ShareSelection_Testing;

        /// <summary>
        /// Share choice is locked only while a test runs, not while a listing runs.
        /// </summary>
        public bool CanSelect
            => this.ShareTestStatus != NetworkShareStatus.Working;

        public override HelpId HelpId => HelpId.ShareSelection;

        public override bool CanNavigateToNext
        {
            get
            {
                // Either running operation blocks Next; otherwise a non-blank chosen share or a
                // skipped page is enough.
                if (this.ShareTestStatus == NetworkShareStatus.Working || this.ListShareStatus == ListSharesStatus.Working)
                {
                    return false;
                }

                return !string.IsNullOrWhiteSpace(this.NetworkShareName) || this.IsSkipped;
            }
        }

        /// <summary>
        /// Before any test this does nothing; afterwards it cancels the most recent source, even if
        /// that test has already finished.
        /// </summary>
        public override void Cancel()
        {
            if (this.cancellationSource != null)
            {
                Log.Info("Canceling network share discovery search.");
                this.cancellationSource.Cancel();
            }
        }

        public override async Task<bool> OnNavigatingToNextAsync()
        {
            // A skipped page moves on without any share test.
            if (this.IsSkipped)
            {
                return true;
            }

            return await this.TestNetworkShareAsync();
        }
       
        public override void OnLoaded()
        {
            // Resets both statuses whenever the page loads, clearing earlier error text; each
            // setter also fires the callback and full notification.
            this.ListShareStatus = ListSharesStatus.Unknown;
            this.ShareTestStatus = NetworkShareStatus.Default;
        }

        public override Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false)
        {
            // Manual entry or IsPritaRoInstallation skips the page; then the stored fields and
            // share list keep whatever they held before.
            this.IsSkipped = configuration.IsEnteringManually || configuration.IsPritaRoInstallation;

            if (this.IsSkipped)
            {
                return TaskBuilder.FromIsCompleted();
            }
            
            this.discoveryUserName = configuration.DiscoveryUserName;
            this.discoveryPassword = configuration.DiscoveryPassword;
            this.camerasToTest = configuration.WizardCameras;
            this.storageDevice = configuration.Device;
            this.storagePagePath = configuration.CurrentNetworkShareAdminPageAddress;

            this.NetworkShareNames = configuration.ShareNames;
            // Preselects the first share, or null for an empty list, which leaves
            // CanNavigateToNext false.
            this.NetworkShareName = this.NetworkShareNames.FirstOrDefault();

            this.NotifyAllPropertiesChanged();

            return TaskBuilder.FromIsCompleted();
        }

        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
            // Nothing is appended when skipped or when no share is chosen, so any
            // CurrentNetworkShareInfo already in the configuration stays as it was.
            if (this.IsSkipped || string.IsNullOrWhiteSpace(this.NetworkShareName))
            {
                return;
            }

            // Credentials here come from the configuration passed in, not from the values stored
            // when the page was applied.
            configuration.CurrentNetworkShareInfo = new NetworkShareInfo(
                this.shareNameSetting.Value,
                this.storageDevice.Address,
                this.NetworkShareName, 
                configuration.DiscoveryUserName,
                configuration.DiscoveryPassword);
        }

        /// <summary>
        /// Tries cameras in order until one reaches the share. ContactError and GeneralError move
        /// on to the next camera; any other result ends the loop, and only Ok counts as success,
        /// while mount, read or write errors are reported as they are. Example: three cameras
        /// returning ContactError, GeneralError, WriteError give WriteError after the third. If
        /// every camera fails to be reached, or there are none, the result is ContactError.
        /// </summary>
        private async Task<bool> TestNetworkShareAsync()
        {
            // Working locks selection and Next and switches the progress text to testing;
            // resetting the listing status removes any listing error from the shown text.
            this.ShareTestStatus = NetworkShareStatus.Working;
            this.ListShareStatus = ListSharesStatus.Unknown;

            foreach (var camera in this.camerasToTest)
            {
                var info = new NetworkShareInfo(
                    this.shareNameSetting.Value,
                    this.storageDevice.Address,
                    this.NetworkShareName,
                    this.discoveryUserName,
                    this.discoveryPassword);

                // A new source for each camera lets Cancel stop the attempt in progress.
                this.cancellationSource = new CancellationTokenSource();
                var status = await this.networkShareTester.TestShareAsync(info, camera.Camera, this.cancellationSource.Token);
                // Cancellation returns the status to Default rather than an error, so no
                // validation message appears, and navigation is refused.
                if (status == NetworkShareStatus.Canceled)
                {
                    this.ShareTestStatus = NetworkShareStatus.Default;
                    return false;
                }

                switch (status)
                {
                    case NetworkShareStatus.ContactError:
                    case NetworkShareStatus.GeneralError:
                        continue;
                    case NetworkShareStatus.Ok:
                        this.ShareTestStatus = NetworkShareStatus.Ok;
                        return true;
                    default:
                        this.ShareTestStatus = status;
                        return false;
                }
            }

            this.ShareTestStatus = NetworkShareStatus.ContactError;
            return false;
        }

        private async Task ListSharesAsync()
        {
            try
            {
                // Working is set before the list is cleared, so the no-shares note stays collapsed
                // while the old names disappear during the fetch.
                this.ListShareStatus = ListSharesStatus.Working;
                this.ShareTestStatus = NetworkShareStatus.Default;
                this.NetworkShareNames = new List<string>();
                this.NetworkShareNames = await this.listSharesClient.ListSharesAsync(
                    this.storageDevice.Address, 
                    this.discoveryUserName, 
                    this.discoveryPassword);
                this.ListShareStatus = ListSharesStatus.Successful;
                // Selects the first share found, or null if none, so a choice from an earlier list
                // is not kept.
                this.NetworkShareName = this.NetworkShareNames.FirstOrDefault();

                // Runs the callback again because the Successful setter ran it before
                // NetworkShareName changed.
                this.sharesFoundAction();
            }
            catch (ListSharesException)
            {
                // Only ListSharesException is handled; the list stays empty from the reset above
                // and NetworkShareName keeps its previous value.
                this.ListShareStatus = ListSharesStatus.GeneralError;
            }
        }

        /// <summary>
        /// Opens the admin page address stored by ApplyConfigurationResultAsync through the shell.
        /// </summary>
        private Task OpenNetworkStoragePageAsync() => 
            this.shell.StartAsync(this.storagePagePath);
    }
}
