using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using CameraCompanion.SetupWizard;
using Common.Help;

namespace CameraCompanion.Devices.Storage.Private
{
    /// <summary>
    /// Wizard page after the cameras are chosen: it lets the storage selectors pick storage for
    /// every added camera (IStorageSetupService) and lists the cameras still without storage
    /// apart from those that record to a network share. The page skips itself when every camera
    /// got storage of another kind.
    /// </summary>
    internal class StorageSetupControlViewModel : WizardPageViewModelBase, IStorageSetupControlViewModel
    {
        private readonly Func<Task> navigateToNextPageAction;
        private readonly IStorageSetupService storageSetupService;
        private readonly Func<WizardCamera, IWizardStorageCameraViewModel> cameraViewModelProvider;
        private CancellationTokenSource cts;

        public StorageSetupControlViewModel(
            Func<Task> navigateToNextPageAction,
            IStorageSetupService storageSetupService,
            Func<WizardCamera, IWizardStorageCameraViewModel> cameraViewModelProvider)
        {
            this.navigateToNextPageAction = navigateToNextPageAction;
            this.storageSetupService = storageSetupService;
            this.cameraViewModelProvider = cameraViewModelProvider;
            NetworkShareCameras = new SelectableCollection<IWizardStorageCameraViewModel>();
            ConfiguredNetworkShareCameras = new ObservableCollection<IWizardStorageCameraViewModel>();
            // Connecting a share needs the network share wizard, which is not in the build yet:
            // the command stays disabled until it is.
            ConnectNetworkShareCommand = new RelayCommand(() => { }, () => false);
            RemoveNetworkShareCommand = new RelayCommand(RemoveNetworkShare);
        }

        public override HelpId HelpId => HelpId.StorageSetupPage;

        public ICommand ConnectNetworkShareCommand { get; }

        public ICommand RemoveNetworkShareCommand { get; }

        public SelectableCollection<IWizardStorageCameraViewModel> NetworkShareCameras { get; }

        public ObservableCollection<IWizardStorageCameraViewModel> ConfiguredNetworkShareCameras { get; }

        public bool IsWorking
        {
            get => Get<bool>();
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public Visibility ProgressVisibility => IsWorking ? Visibility.Visible : Visibility.Collapsed;

        public Visibility NetworkShareCamerasVisibility => !IsWorking && NetworkShareCameras.Any() ? Visibility.Visible : Visibility.Collapsed;

        public Visibility ConnectNetworkShareVisibility => NetworkShareCamerasVisibility;

        public string StorageSetupDescription => ConfiguredNetworkShareCameras.Any()
            ? Resources.StorageSetupControlViewModel_NetworkShareHasBeenSetup
            : Resources.StorageSetupControlViewModel_NoNetworkShareHasBeenSetup;

        public override bool CanNavigateToNext => !IsWorking;

        public override void OnUnloaded()
        {
            cts?.Cancel();
        }

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult, WizardDirection direction)
        {
            if (direction == WizardDirection.Backwards)
            {
                // Coming back from a later page keeps the storage already chosen.
                return;
            }

            ApplyConfigurationResultAsync(configurationResult).FailOnFaulted();
        }

        /// <summary>
        /// The rows write their storage onto the wizard cameras of the result, so there is nothing
        /// more to add.
        /// </summary>
        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
        }

        public async Task ApplyConfigurationResultAsync(ConfigurationResult configurationResult)
        {
            NetworkShareCameras.Clear();
            ConfiguredNetworkShareCameras.Clear();
            IsSkipped = false;

            if (!configurationResult.HasCameras)
            {
                IsSkipped = true;
                await navigateToNextPageAction();
                return;
            }

            cts = new CancellationTokenSource();
            IsWorking = true;
            try
            {
                var cameras = await storageSetupService.DetermineAndSetupStorageAsync(
                    configurationResult.AddedCameras, configurationResult.Password, cts.Token);

                foreach (var camera in cameras)
                {
                    if (camera.StorageInformation is UnconfiguredStorageInformation)
                    {
                        NetworkShareCameras.Add(cameraViewModelProvider(camera));
                    }
                    else if (camera.StorageInformation is NetworkStorage.InheritNetworkShareStorageInformation)
                    {
                        ConfiguredNetworkShareCameras.Add(cameraViewModelProvider(camera));
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("Storage setup page canceled");
                return;
            }
            finally
            {
                IsWorking = false;
            }

            if (!NetworkShareCameras.Any() && !ConfiguredNetworkShareCameras.Any())
            {
                // Every camera records to storage of another kind: nothing to show here.
                IsSkipped = true;
                await navigateToNextPageAction();
            }
        }

        /// <summary>
        /// The row goes back to the cameras without storage.
        /// </summary>
        private void RemoveNetworkShare(object parameter)
        {
            if (!(parameter is IWizardStorageCameraViewModel row) || !ConfiguredNetworkShareCameras.Remove(row))
            {
                return;
            }

            row.SetStorageInformation(new UnconfiguredStorageInformation());
            NetworkShareCameras.Add(row);
            NotifyAllPropertiesChanged();
        }
    }
}
