using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.Items;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SetupWizard;
using Common.Help;
using Common.KeyboardManagement;

namespace CameraCompanion.Cameras.AddCameras
{
    internal partial class AddCamerasControlViewModel : WizardPageViewModelBase, IAddCamerasControlViewModel
    {
        private const string FilterBoxElementName = "FilterTextBox";
        private static readonly TimeSpan DiscoveryDuration = TimeSpan.FromSeconds(50);
        private readonly Func<CameraItemParameters, ICameraItemViewModel> cameraItemProvider;
        private readonly Func<PasswordItemParameters, IPasswordItemViewModel> passwordItemProvider;
        private readonly Func<InvalidItemParameters, IInvalidItemViewModel> invalidItemProvider;
        private readonly Func<DiscoveredItemParameters, IDiscoveredItemViewModel> discoveryItemProvider;
        private readonly IViewService viewService;
        private readonly IHelpService helpService;
        private readonly IFilteredDiscoveryService discoveryService;
        private readonly IGlobalKeyboardService globalKeyboardService;
        private readonly IWizardCameraFactory wizardCameraFactory;
        private readonly IAddCameraCollection addCameraCollection;
        private string password;
        private CancellationTokenSource searchCts;
        private bool notSearching = true;

        public AddCamerasControlViewModel(
            Func<IAddCameraItemViewModel, IAddCameraCollection> addCamerasCollectionProvider,
            Func<AddCameraItemViewModelParameters, IAddCameraItemViewModel> addCameraItemProvider,
            Func<CameraItemParameters, ICameraItemViewModel> cameraItemProvider,
            Func<PasswordItemParameters, IPasswordItemViewModel> passwordItemProvider,
            Func<InvalidItemParameters, IInvalidItemViewModel> invalidItemProvider,
            Func<DiscoveredItemParameters, IDiscoveredItemViewModel> discoveryItemProvider,
            IFilteredDiscoveryService discoveryService,
            IViewService viewService,
            IHelpService helpService,
            IGlobalKeyboardService globalKeyboardService,
            IWizardCameraFactory wizardCameraFactory)
        {
            this.cameraItemProvider = cameraItemProvider;
            this.passwordItemProvider = passwordItemProvider;
            this.invalidItemProvider = invalidItemProvider;
            this.discoveryItemProvider = discoveryItemProvider;
            this.discoveryService = discoveryService;
            this.helpService = helpService;
            this.viewService = viewService;
            this.globalKeyboardService = globalKeyboardService;
            this.wizardCameraFactory = wizardCameraFactory;
            SearchCamerasCommand = new RelayCommandAsync(RefreshCamerasAsync);
            ShowTroubleshootingCommand = new RelayCommand(ShowTroubleshooting);
            // Clearing the filter is enabled only while there is filter text.
            ClearFilterCommand = new RelayCommand(() => FilterText = string.Empty, () => !string.IsNullOrEmpty(FilterText));

            var cameraCollectionParameters =
                new AddCameraItemViewModelParameters(AppendCameraItem, AppendPasswordItem, AppendInvalidItem, AddDiscoveredInternetItem);

            var addCameraLabel = addCameraItemProvider(cameraCollectionParameters);
            addCameraCollection = addCamerasCollectionProvider(addCameraLabel);
        }

        public string Description
        {
            get
            {
                if (Cameras.SelectedCameras.Any())
                {
                    // Cameras.Count includes one extra non-camera entry (the add-camera item
                    // passed to the collection in the constructor), hence the "- 1". With 3
                    // cameras found and 2 selected this reports 2 of 3.
                    return Properties.Resources.AddCamera_StatusMessage.FormatUI(Cameras.Count(cam => cam.IsSelected), Cameras.Count - 1);
                }

                // CanRefresh is false while a discovery is running. A count of 1 or less means
                // only the add-camera entry is present, so nothing has been found yet.
                if (!CanRefresh && Cameras.Count <= 1)
                {
                    return Properties.Resources.AddCamera_Searching;
                }

                return Cameras.Count <= 1
                    ? Properties.Resources.AddCamera_NoCamerasFound
                    : Properties.Resources.AddCameras_NoCamerasSelected.FormatUI();
            }
        }

        public string SearchInformation => CanRefresh ? Properties.Resources.AddCamera_SearchFinished : Properties.Resources.AddCamera_Searching;
        public ICameraCollection Cameras => addCameraCollection;
        public override HelpId HelpId => HelpId.AddCamerasWizard;

        public bool CanRefresh
        {
            get => Get<bool>(nameof(CanRefresh));
            // Changing CanRefresh affects Description, SearchInformation and the warning
            // visibility, so every property is notified.
            private set
            {
                Set(value, nameof(CanRefresh));
                NotifyAllPropertiesChanged();
            }
        }

        public string FilterText
        {
            get => Get<string>(nameof(FilterText));
            set => Set(value, nameof(FilterText));
        }

        public ICommand SearchCamerasCommand { get; }
        public ICommand ShowTroubleshootingCommand { get; }
        public ICommand ClearFilterCommand { get; }

        public Visibility ProgressVisibility => notSearching ? Visibility.Hidden : Visibility.Visible;
        /// <summary>
        /// The warning appears only after a search has finished. It shows when any interface that
        /// is up and not loopback or tunnel has DHCP turned off for IPv4.
        /// </summary>
        public Visibility StaticInterfaceWarningVisibility => CanRefresh && IsStaticNetworkInterfaceAvailable() ? Visibility.Visible : Visibility.Collapsed;

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult, WizardDirection direction)
        {
            // Items are rebuilt only when the suggested credentials actually changed, so
            // revisiting the page with the same password leaves existing connections alone.
            if (addCameraCollection.RefreshSuggestedCredentials(configurationResult.Password))
            {
                foreach (var discoveredItem in Cameras.GetDiscoveredItems())
                {
                    discoveredItem.ResetPasswordAndCancelConnect(configurationResult.Password);
                }
                // Cameras carrying InternetCameraInfo are turned back into password items so they
                // are checked again against the new password.
                foreach (var cameraItem in Cameras.GetCameraItems())
                {
                    if (cameraItem.InternetCameraInfo != null)
                    {
                        var parameters = new PasswordItemParameters(cameraItem.Address, cameraItem.Port, cameraItem.SerialNumber,
                            AppendCameraItem, AppendInvalidItem, cameraItem.InternetCameraInfo, false);
                        var passwordItem = passwordItemProvider(parameters);
                        Cameras.Replace(cameraItem, passwordItem);
                    }
                }
                // This loop also covers password items that the previous loop has just created.
                // Ones added from another site are reconnected as discovered items using the new
                // password. The rest only refresh their suggested credentials.
                foreach (var passwordItem in Cameras.GetPasswordItems())
                {
                    if (passwordItem.InternetCameraInfo != null && passwordItem.InternetCameraInfo.IsAddedFromOtherSite)
                    {
                        var deviceParameters = new DiscoveredItemParameters(passwordItem.Address, passwordItem.Port, passwordItem.InternetCameraInfo.VideoSourceIndex,
                            passwordItem.SerialNumber, configurationResult.Password, AppendCameraItem, AppendPasswordItem,
                            AppendInvalidItem, passwordItem.InternetCameraInfo, true, true);
                        var discoveredItem = discoveryItemProvider(deviceParameters);
                        addCameraCollection.ReplaceAndUpdateItem(passwordItem, discoveredItem);
                    }
                    else
                    {
                        passwordItem.RefreshSuggestedCredentialsAsync(configurationResult.Password).FailOnFaulted();
                    }
                }
            }

            // The password is stored after the rebuild. New discovered items created later by
            // AddDiscoveredItem and AddDiscoveredInternetItem use it.
            password = configurationResult.Password;
        }

        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
            var selectedCameras = Cameras.SelectedCameras.ToList();

            // AddedCameras is rebuilt only when the selection differs, so an unchanged selection
            // keeps the WizardCamera objects that later steps may already hold.
            if (HasSelectedCamerasChanged(configurationResult.AddedCameras, selectedCameras))
            {
                configurationResult.AddedCameras.Clear();
                selectedCameras.Select(wizardCameraFactory.Create).ToList().ForEach(configurationResult.AddedCameras.Add);
            }
        }

        public override bool OnNavigatingToNext()
        {
            var proceed = true;
            if (!Cameras.SelectedCameras.Any())
            {
                proceed = viewService.ShowMessageBox(this, Properties.Resources.AddCamera_NoCamerasSelected, Properties.Resources.AddCamera_Title, MessageBoxButton.YesNo, MessageBoxImage.Information,
                    MessageBoxResult.No) == MessageBoxResult.Yes;
            }

            // Cancel the running search only when navigation actually proceeds. If the user
            // answers No, discovery keeps running on this page. The search disposes and clears
            // its token source itself when it ends (maybe at once, inside Cancel).
            if (proceed)
            {
                searchCts?.Cancel();
            }

            return proceed;
        }

        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();
            RegisterKeyListeners();

            Cameras.SelectedItemChanged += OnSelectedItemChanged;
            addCameraCollection.CollectionChanged += OnCameraCollectionChanged;
            // Handlers are attached before Refresh and the display call, so the changes these make
            // trigger filtering and property notifications.
            addCameraCollection.Refresh();

            addCameraCollection.DisplayCamerasWithSerialNumber(WizardController.Settings.PartiallyConfiguredCameraSerialNumbers);
            // Every time the page loads, a new search starts automatically.
            await RefreshCamerasAsync();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            UnregisterKeyListeners();

            Cameras.SelectedItemChanged -= OnSelectedItemChanged;
            addCameraCollection.CollectionChanged -= OnCameraCollectionChanged;

            // Each item gets OnUnloaded so that work it started for this page can stop.
            foreach (var item in addCameraCollection)
            {
                item.OnUnloaded();
            }
        }

        private void RegisterKeyListeners()
        {
            globalKeyboardService.RegisterKeyListener(new KeyGesture(Key.A, ModifierKeys.Control), () =>
            {
                // The select-all toggle runs on a pool thread, and the UI thread blocks until it
                // finishes. Returning true reports the gesture as handled.
                Task.Run(() => addCameraCollection.SelectDeselectAllCameraItems()).Wait();
                return true;
            }, this);
            globalKeyboardService.RegisterKeyListener(new KeyGesture(Key.F, ModifierKeys.Control), () =>
            {
                viewService.SetFocus(this, FilterBoxElementName);
                return true;
            }, this);
        }

        private void UnregisterKeyListeners()
        {
            globalKeyboardService.UnregisterKeyListener(new KeyGesture(Key.A, ModifierKeys.Control), this);
            globalKeyboardService.UnregisterKeyListener(new KeyGesture(Key.F, ModifierKeys.Control), this);
        }

        private async Task RefreshCamerasAsync()
        {
            // This keeps a search from starting while one is running. The collection is cleaned up
            // before discovery begins.
            if (notSearching)
            {
                Log.Info("ControlEvent - Refresh Cameras");
                addCameraCollection.CleanUpCameras();
                await Task.Run(StartDiscoveryAsync);
            }
        }

        private static bool IsStaticNetworkInterfaceAvailable()
        {
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces().Where(IsValidNetworkInterface))
            {
                var ipProperties = networkInterface.GetIPProperties().GetIPv4Properties();
                // GetIPv4Properties can return null for an interface without IPv4. In that case
                // the comparison with false fails and the interface is skipped.
                if (ipProperties?.IsDhcpEnabled == false)
                {
                    return true;
                }
            }

            return false;
        }

        private static bool IsValidNetworkInterface(NetworkInterface networkInterface)
        {
            return !networkInterface.IsReceiveOnly
                   && networkInterface.OperationalStatus == OperationalStatus.Up
                   && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
                   && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel;
        }

        private void ShowTroubleshooting()
        {
            Log.Info("ControlEvent - Showing troubleshooting");
            helpService.ShowHelp(this, HelpId.Troubleshooting);
        }

        /// <summary>
        /// Two lists count as equal when they have the same length and every added camera has a
        /// selected match on serial number, video source index and name. Duplicates on one side are
        /// not counted separately.
        /// </summary>
        private static bool HasSelectedCamerasChanged(IList<WizardCamera> addedCameras, List<ICameraItemViewModel> selectedCameras)
        {
            if (addedCameras.Count != selectedCameras.Count)
            {
                return true;
            }

            foreach (var selectedCamera in addedCameras)
            {
                if (!selectedCameras.Contains(camera => camera.SerialNumber == selectedCamera.SerialNumber && camera.VideoSourceIndex == selectedCamera.VideoSourceIndex
                                                        && camera.Name == selectedCamera.Name))
                {
                    return true;
                }
            }

            return false;
        }

        private async Task StartDiscoveryAsync()
        {
            // This is checked again here because StartDiscoveryAsync runs on a pool thread. It
            // keeps a second discovery from starting if one has already begun.
            if (notSearching)
            {
                notSearching = false;
                CanRefresh = false;
                searchCts = new CancellationTokenSource();

                try
                {
                    using var cts = new CancellationTokenSource();
                    // The search ends when either the fixed 50 second timer fires or searchCts is
                    // cancelled by leaving the page. Whichever happens first stops
                    // GetCameraDevicesAsync.
                    using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, searchCts.Token);
                    cts.CancelAfter(DiscoveryDuration);

                    await discoveryService.GetCameraDevicesAsync(AddDiscoveredItem, linkedCts.Token);
                }
                finally
                {
                    notSearching = true;
                    CanRefresh = true;
                    searchCts?.Dispose();
                    searchCts = null;
                }
            }
        }

        private void AddDiscoveredInternetItem(LogInConnectionInfo deviceConnectionInfo, InternetCameraInfo internetCameraInfo)
        {
            var parameters = new DiscoveredItemParameters(deviceConnectionInfo.DeviceConnectionInfo.Address, deviceConnectionInfo.DeviceConnectionInfo.SecurityModeInfo.HttpPort,
                internetCameraInfo.VideoSourceIndex, deviceConnectionInfo.SerialNumber, password, AppendCameraItem, AppendPasswordItem, AppendInvalidItem,
                internetCameraInfo, true, internetCameraInfo.IsAddedFromOtherSite);
            AppendDiscoveredItem(parameters);
        }

        private void AddDiscoveredItem(Devices.Discovery.DiscoveredDevice discoveredDevice)
        {
            // Plain network discoveries use video source 0 and carry no internet info.
            var discoveredItemParameters = new DiscoveredItemParameters(discoveredDevice.Ipv4Address, discoveredDevice.Port, 0, discoveredDevice.Identifier, password, AppendCameraItem, AppendPasswordItem,
                AppendInvalidItem, null, false, false);
            AppendDiscoveredItem(discoveredItemParameters);
        }

        private void AppendDiscoveredItem(DiscoveredItemParameters parameters)
        {
            addCameraCollection.Add(discoveryItemProvider(parameters));
        }

        private bool AppendPasswordItem(PasswordItemParameters parameters)
        {
            return addCameraCollection.Add(passwordItemProvider(parameters));
        }

        private bool AppendCameraItem(CameraItemParameters parameters)
        {
            return addCameraCollection.Add(cameraItemProvider(parameters));
        }

        private bool AppendInvalidItem(InvalidItemParameters parameters)
        {
            return addCameraCollection.Add(invalidItemProvider(parameters));
        }

        /// <summary>
        /// Reapply the current filter to newly added or replaced items so the list stays consistent
        /// with the filter box.
        /// </summary>
        private void OnCameraCollectionChanged(object sender, EventArgs args)
        {
            Cameras.FilterOn(FilterText);
            NotifyAllPropertiesChanged();
        }

        private void OnSelectedItemChanged(object sender, SelectionStateChangedEventArgs args)
        {
            NotifyAllPropertiesChanged();
        }
    }

    internal class WpfKeyboard : IWpfKeyboard
    {
        public void ClearFocus()
        {
            Keyboard.ClearFocus();
        }
    }
}
