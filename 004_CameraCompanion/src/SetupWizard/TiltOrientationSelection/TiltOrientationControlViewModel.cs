/*
 * Runs the tilt orientation page. On forward entry it checks the cameras not added from another
 * site for unset orientation. If none needs a choice, it marks the page skipped and navigates
 * onward; otherwise it lists one row per physical device. The page can be left only after loading
 * finishes and every row has a choice. When the result is appended, each choice is written onto
 * every camera with that serial number. The Devices list is reused on later forward visits and
 * cleared when going back, so changes on earlier pages trigger a fresh check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.Logging;
using CameraCompanion.SetupWizard.TiltOrientationSelection.Private;
using Common.Help;

namespace CameraCompanion.SetupWizard.TiltOrientationSelection
{
    internal class TiltOrientationControlViewModel : WizardPageViewModelBase, ITiltOrientationControlViewModel
    {
        private readonly Func<Task> navigateToNextPageAction;
        private readonly Func<TiltOrientationDevice, IDeviceTiltOrientationViewModel> deviceViewModelProvider;
        private readonly ITiltOrientationService tiltOrientationService;
        /// <summary>
        /// False while loading. Because All returns true on an empty list, this flag is what keeps
        /// Next disabled before any rows exist.
        /// </summary>
        private bool hasAppliedConfiguration;

        /// <summary>
        /// Replaced each time a load starts, and OnUnloaded cancels the latest one. A cancelled
        /// check ends in the OperationCanceledException handler of the load.
        /// </summary>
        private CancellationTokenSource cts;

        public TiltOrientationControlViewModel(
            Func<Task> navigateToNextPageAction,
            Func<TiltOrientationDevice, IDeviceTiltOrientationViewModel> deviceViewModelProvider,
            ITiltOrientationService tiltOrientationService)
        {
            this.navigateToNextPageAction = navigateToNextPageAction;
            this.deviceViewModelProvider = deviceViewModelProvider;
            this.tiltOrientationService = tiltOrientationService;
            this.Devices = new ObservableCollection<IDeviceTiltOrientationViewModel>();
        }

        public override HelpId HelpId => HelpId.TiltOrientation;

        public Visibility ProgressVisibility
        {
            get => Get<Visibility>();
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// The list is visible whenever progress is not Visible, so Hidden and Collapsed both show
        /// it.
        /// </summary>
        public Visibility DeviceListVisibility => ProgressVisibility != Visibility.Visible ? Visibility.Visible : Visibility.Hidden;

        public ObservableCollection<IDeviceTiltOrientationViewModel> Devices { get; }

        public override bool IsSkipped { get; protected set; }

        public override bool CanNavigateToNext => this.hasAppliedConfiguration && this.Devices.All(d => d.TiltOrientation != CameraCompanion.Devices.TiltOrientations.TiltOrientation.NotApplicable);

        public override void OnUnloaded()
        {
            this.cts?.Cancel();
        }

        public override bool OnNavigatingToPrevious()
        {
            // Clearing forces the next forward visit to query the devices again instead of reusing
            // these rows.
            this.Devices.Clear();
            return base.OnNavigatingToPrevious();
        }

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult, WizardDirection direction)
        {
            // Returning from a later page keeps the current rows and choices.
            if (direction == WizardDirection.Backwards)
            {
                return;
            }

            // Not awaited here, so this method returns while the check is still running.
            this.ApplyConfigurationResultAsync(configurationResult).FailOnFaulted();
        }

        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
            // Rows are keyed by serial number, so every channel of a multi-channel device gets the
            // same orientation. Cameras without a row keep their current value.
            foreach (var wizardCamera in configurationResult.AddedCameras)
            {
                var tiltOrientationDevice =
                    this.Devices.FirstOrDefault(d => d.TiltOrientationDevice.SerialNumber == wizardCamera.SerialNumber);

                if (tiltOrientationDevice != null)
                {
                    wizardCamera.TiltOrientation = tiltOrientationDevice.TiltOrientation;
                }
            }
        }

        private async Task ApplyConfigurationResultAsync(ConfigurationResult configurationResult)
        {
            this.hasAppliedConfiguration = false;
            this.NotifyAllPropertiesChanged();

            // Rows from an earlier forward visit are reused without querying the devices again.
            if (this.Devices.Any())
            {
                this.hasAppliedConfiguration = true;
                this.NotifyAllPropertiesChanged();
                return;
            }

            this.IsSkipped = false;
            this.cts = new CancellationTokenSource();
            // The local copy keeps this load tied to its own token even if a later load replaces
            // cts.
            var localCts = this.cts;

            this.ProgressVisibility = Visibility.Visible;

            IEnumerable<TiltOrientationDevice> unsetDevices;
            try
            {
                // Cameras added from another site are never queried.
                var devicesToGetTiltOrientationFor = configurationResult.AddedCameras.Where(c => !c.IsAddedFromOtherSite).ToList();

                if (!devicesToGetTiltOrientationFor.Any())
                {
                    Log.Info("No devices to configure");
                    this.IsSkipped = true;
                    await this.navigateToNextPageAction();
                    return;
                }

                unsetDevices =
                    await this.tiltOrientationService.GetUnsetDevicesAsync(devicesToGetTiltOrientationFor, localCts.Token).ConfigureAwait(true);
            }
            catch (OperationCanceledException)
            {
                // Progress stays visible and hasAppliedConfiguration stays false, so Next remains
                // disabled.
                Log.Info("Page canceled");
                return;
            }

            // Enumerating the lazy result here and again in the loop reruns the mapping each time.
            if (!unsetDevices.Any())
            {
                Log.Info("No devices has unset tilt orientation");
                this.IsSkipped = true;
                await this.navigateToNextPageAction();
                return;
            }

            foreach (var device in unsetDevices)
            {
                // Each row gets its view model from the injected provider.
                var tiltOrientationDevice = this.deviceViewModelProvider(device);
                if (tiltOrientationDevice is INotifyPropertyChanged choice)
                {
                    // A device's choice decides whether the page can be left.
                    choice.PropertyChanged += (sender, e) => this.OnPropertyChanged(nameof(this.CanNavigateToNext));
                }

                this.Devices.Add(tiltOrientationDevice);
            }

            // Set only after every row is added, so CanNavigateToNext never evaluates a partly
            // filled list as complete.
            this.hasAppliedConfiguration = true;
            this.NotifyAllPropertiesChanged();

            this.ProgressVisibility = Visibility.Hidden;
        }
    }
}
