namespace CameraCompanion.Cameras.AddCameras
{
    using Axis.Core.Contracts;
    using Axis.Core.Contracts.Private;
    using Axis.Core.Logging;
    using Axis.UI.Avalon;
    using Axis.UI.Mvvm;
    using Axis.Vapix;
    using Properties;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows;
    using OtherSites;
    using Devices.Credentials;
    using Devices.DeviceConnection;
    using SecurityMode;
    using Sites.InternetSites;
    using Private;
    using Axis.UI.Avalon.Mvvm;

    /// <inheritdoc cref="IAddCameraItemViewModel" />
    [SuppressMessage(
        "Microsoft.Design",
        "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "It is not vital to dispose CancellationTokenSource.")]
    internal class AddCameraItemViewModel : ViewModelBase, IAddCameraItemViewModel
    {
        private const char PortSeparator = ':';
        /// <summary>
        /// Only this plain prefix is stripped, compared case-insensitively; other schemes stay in
        /// the text and reach Address unchanged.
        /// </summary>
        private const string AddressPrefix = "http://";
        private const string Slash = "/";
        /// <summary>
        /// A popup height under this value closes the popup; see PopupHeight.
        /// </summary>
        private const double PopupHeightThreshold = 50;

        private readonly IWpfKeyboard wpfKeyboard;
        private readonly ICredentialsVerifier credentialsVerifier;
        private readonly IParameterService parameterService;
        private readonly ICredentialsProposer credentialsProposer;
        private readonly IInternetSiteStore internetSiteStore;
        private readonly ICamerasFromOtherSitesService camerasFromOtherSitesService;
        private readonly IInternetSiteConnectionService internetSiteConnectionService;
        private readonly ISecurityModeService securityModeService;
        /// <summary>
        /// The append delegates come from the owning list. Their bool result is read as "an item
        /// was added", and false leads to the AlreadyAvailable status.
        /// </summary>
        private readonly Func<CameraItemViewModelParameters, bool> appendCameraItem;
        private readonly Func<PasswordItemViewModelParameters, bool> appendPasswordItem;
        private readonly Func<InvalidItemViewModelParameters, bool> appendInvalidItem;
        private readonly Action<DeviceConnectionInfo, InternetCameraInfo> appendDiscoveredItem;

        /// <summary>
        /// Guards the swap of FilteredInternetCameras and the isUpdatingFilteredInternetCameras
        /// flag, both of which are touched from the thread pool and from store events.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// Set while a rebuild runs, so a second rebuild that starts meanwhile returns at once
        /// instead of running alongside it.
        /// </summary>
        private bool isUpdatingFilteredInternetCameras;
        private IList<NetworkCredential> suggestedCredentials;
        private ICameraCollection discoveredCameras;
        /// <summary>
        /// Created only by the manual-address path; Cancel reaches it through a null check, so
        /// cancelling before any manual add does nothing to it.
        /// </summary>
        private CancellationTokenSource tokenSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddCameraItemViewModel"/> class.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Fix when possible.")]
        public AddCameraItemViewModel(
            AddCameraItemViewModelParameters parameters,
            IWpfKeyboard wpfKeyboard,
            ICredentialsVerifier credentialsVerifier,
            IParameterService parameterService,
            ICredentialsProposer credentialsProposer,
            IInternetSiteStore internetSiteStore,
            ICamerasFromOtherSitesService camerasFromOtherSitesService,
            IInternetSiteConnectionService internetSiteConnectionService,
            ISecurityModeService securityModeService)
        {
            // Only parameters is checked here; the services are stored as given.
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            // The add command is enabled while there is search text or at least one checked remote
            // camera.
            this.AddCameraCommand = new RelayCommandAsync(this.AddCamerasAsync, this.CanAddCamera);
            this.CancelCommand = new RelayCommand(this.Cancel);
            this.ClearAddressCommand = new RelayCommand(this.ClearAddress);
            this.suggestedCredentials = new List<NetworkCredential>();
            this.discoveredCameras = new CameraCollection();
            this.FilteredInternetCameras = new List<IInternetCameraViewModel>();

            this.appendCameraItem = parameters.AppendCameraItem;
            this.appendPasswordItem = parameters.AppendPasswordItem;
            this.appendInvalidItem = parameters.AppendInvalidItem;
            this.appendDiscoveredItem = parameters.AppendDiscoveredItem;

            this.wpfKeyboard = wpfKeyboard;
            this.credentialsVerifier = credentialsVerifier;
            this.parameterService = parameterService;
            this.credentialsProposer = credentialsProposer;
            this.internetSiteStore = internetSiteStore;
            this.camerasFromOtherSitesService = camerasFromOtherSitesService;
            this.internetSiteConnectionService = internetSiteConnectionService;
            this.securityModeService = securityModeService;

            this.Status = CameraItemStatus.Ok;

            // Toggling needs a SelectedCamera, because CheckUnCheckItem dereferences it without a
            // check.
            this.CheckUncheckCommand = new RelayCommand(this.CheckUnCheckItem, () => this.SelectedCamera != null);
            // The popup can be opened only when at least one remote camera is listed.
            this.OpenPopupCommand = new RelayCommand(
                () => this.IsPopupOpen = true,
                () => this.FilteredInternetCameras.Any());
        }

        /// <inheritdoc />
        public event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged
        {
            // Handlers are discarded, so subscribers to this event are never called; this item
            // never reports a selection change.
            add { }
            remove { }
        }

        /// <inheritdoc />
        public RelayCommandAsync AddCameraCommand { get; }

        /// <inheritdoc />
        public ICommand CancelCommand { get; }

        /// <inheritdoc />
        public ICommand CheckUncheckCommand { get; }

        /// <inheritdoc />
        public ICommand ClearAddressCommand { get; }

        /// <inheritdoc />
        public ICommand OpenPopupCommand { get; }

        /// <inheritdoc />
        public IEnumerable<IInternetCameraViewModel> FilteredInternetCameras { get; private set; }

        /// <inheritdoc />
        public string CameraSelectionText
        {
            get
            {
                // Zero checked cameras also takes the plural text, formatted with 0.
                int numberOfCheckedItems = this.NumberOfCheckedInternetCameras;

                return numberOfCheckedItems == 1
                    ? Resources.AddCameraItem_SelectedPopup_Singular
                    : Resources.AddCameraItem_SelectedPopup_Plural.FormatUI(numberOfCheckedItems);
            }
        }

        /// <inheritdoc />
        public string SearchString
        {
            get
            {
                return this.Get<string>();
            }

            set
            {
                // Compared before Set, so an error or other status clears only when the text
                // really changes.
                if (value != this.SearchString)
                {
                    this.Status = CameraItemStatus.Ok;
                }

                this.Set(value);
                this.IsPopupOpen = !string.IsNullOrWhiteSpace(value);
                this.Port = this.ParsePortFromSearchString();
                this.Address = this.ParseAddressFromSearchString();
            }
        }

        /// <inheritdoc />
        public IInternetCameraViewModel SelectedCamera
        {
            get
            {
                return this.Get<IInternetCameraViewModel>();
            }

            set
            {
                this.Set(value);
            }
        }

        /// <inheritdoc />
        public bool IsPopupOpen
        {
            get
            {
                return this.Get<bool>();
            }

            set
            {
                this.Set(value);
            }
        }

        /// <inheritdoc />
        public double PopupHeight
        {
            get
            {
                return this.Get<double>();
            }

            set
            {
                this.Set(value);

                // Closes the popup when the measured height is too small, for example when
                // filtering leaves almost nothing to show.
                if (value < PopupHeightThreshold)
                {
                    this.IsPopupOpen = false;
                }
            }
        }

        /// <inheritdoc />
        public string ToolTip
        {
            get
            {
                int numberOfSelected = this.NumberOfCheckedInternetCameras;

                // The empty-list text takes priority over any count of checked cameras.
                if (!this.FilteredInternetCameras.Any())
                {
                    return Resources.AddCameraItemViewModel_ToolTip_WithoutInternetCameras;
                }

                if (numberOfSelected == 1)
                {
                    return Resources.AddCameraItemViewModel_ToolTip_WithInternetCamerasSelected_Singular;
                }

                if (numberOfSelected > 1)
                {
                    return Resources.AddCameraItemViewModel_ToolTip_WithInternetCamerasSelected_Plural;
                }

                return Resources.AddCameraItemViewModel_ToolTip_WithInternetCameras;
            }
        }

        /// <inheritdoc />
        public bool IsAnyCameraSelected => this.FilteredInternetCameras.Any(camera => camera.IsChecked);

        /// <inheritdoc />
        public string StatusMessage
        {
            get
            {
                // The error and already-listed texts show the port only when it is not 80 or 443,
                // through AddressAndNonDefaultPort.
                switch (this.Status)
                {
                    case CameraItemStatus.Ok:
                        return string.Empty;
                    case CameraItemStatus.Working:
                        return Resources.AddCamera_Connecting;
                    case CameraItemStatus.Error:
                        return Resources.AddCamera_UnableToConnect.FormatUI(this.AddressAndNonDefaultPort);
                    case CameraItemStatus.InvalidCredentials:
                        return string.Empty;
                    case CameraItemStatus.AlreadyAvailable:
                        return Resources.AddCamera_AlreadyListed.FormatUI(this.AddressAndNonDefaultPort);
                    case CameraItemStatus.Canceling:
                        return Resources.AddCamera_Canceling;
                    case CameraItemStatus.Canceled:
                        return Resources.AddCamera_CanceledAction;
                    default:
                      // NotSupported, InvalidFirmware and NoLocalStorage are never stored here by
                      // this class, since they are only passed to CreateInvalidItem, so in
                      // practice this throw catches other values.
                      throw Asserter.FailException("Unknown camera item status {0}", this.Status);
                }
            }
        }

        /// <inheritdoc />
        public CameraItemStatus Status
        {
            get
            {
                return this.Get<CameraItemStatus>();
            }

            set
            {
                this.Set(value);

                // Raises change notifications for every property, so StatusMessage, ToolTip and
                // the command states recompute after each status change.
                this.NotifyAllPropertiesChanged();
                // Clearing keyboard focus when work starts takes the caret out of the address box
                // while connecting.
                if (this.Status == CameraItemStatus.Working)
                {
                    this.wpfKeyboard.ClearFocus();
                }
            }
        }

        /// <inheritdoc />
        public bool IsSelected
        {
            // Always false, and assignments are ignored, so this entry can never be selected like
            // a camera item.
            get
            {
                return false;
            }

            set
            {
            }
        }

        /// <inheritdoc />
        public string Address
        {
            get
            {
                return this.Get<string>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <inheritdoc />
        public int Port
        {
            get
            {
                return this.Get<int>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <inheritdoc />
        public InternetCameraInfo InternetCameraInfo => null;

        /// <inheritdoc />
        public Visibility FilterVisibility
        {
            // Returns Visible whatever has been assigned, so this item is never hidden by
            // filtering.
            get
            {
                return Visibility.Visible;
            }

            set
            {
                this.Set(value);
            }
        }

        /// <inheritdoc />
        public string SerialNumber => @"AddCameraItem";

        /// <inheritdoc />
        public string Title => Resources.AddCamera_AddCameraManually;

        private IEnumerable<InternetSite> InternetSites => this.internetSiteStore.GetSites();

        /// <summary>
        /// Example: Address "cam.local" with Port 443 gives "cam.local"; Port 8443 gives
        /// "cam.local:8443".
        /// </summary>
        private string AddressAndNonDefaultPort =>
            this.Port == 80 || this.Port == 443
                ? this.Address
                : $@"{this.Address}{PortSeparator}{this.Port}";

        private int NumberOfCheckedInternetCameras => this.FilteredInternetCameras.Count(c => c.IsChecked);

        /// <inheritdoc />
        public object[] GetFilterableObjects()
        {
            // An empty array gives filtering nothing to match against this item.
            return new object[0];
        }

        /// <inheritdoc />
        public bool RefreshSuggestedCredentials(string password)
        {
            // When a suggestion already uses this password, the list is kept and false reports
            // that nothing changed.
            if (this.suggestedCredentials.Any(s => s.Password == password))
            {
                return false;
            }

            // Replaces the whole list, so suggestions built from an earlier password are dropped.
            this.suggestedCredentials = this.credentialsProposer.CreateSuggestedCredentials(password, true);
            return true;
        }

        /// <inheritdoc />
        public void UpdateDiscoveredCamera(IItemViewModel camera)
        {
            // Records the camera in discoveredCameras, which the next rebuild passes to the
            // filtering service so the camera is left out.
            if (!this.discoveredCameras.Contains(camera))
            {
                this.discoveredCameras.Add(camera);
            }

            // Works on a copy and assigns a new list, so code already enumerating the old
            // FilteredInternetCameras instance keeps a stable sequence.
            lock (this.syncRoot)
            {
                var internetCameraViewModels = this.FilteredInternetCameras.ToList();

                // Matches by serial number. When the discovered camera has no InternetCameraInfo,
                // every video source with that serial is removed; otherwise only the entry with
                // the same VideoSourceIndex is removed, as in serial S with index 1 removing S/1
                // but keeping S/0.
                var itemToRemove = internetCameraViewModels
                    .Where(c => camera.SerialNumber == c.Serial)
                    .Where(c => camera.InternetCameraInfo == null || camera.InternetCameraInfo.VideoSourceIndex == c.VideoSourceIndex)
                    .ToList();

                foreach (var i in itemToRemove)
                {
                    internetCameraViewModels.Remove(i);
                }

                // This removal does not consult isUpdatingFilteredInternetCameras, so a rebuild
                // running at the same time may add the camera back from its own result.
                this.FilteredInternetCameras = new List<IInternetCameraViewModel>(internetCameraViewModels);
            }

            this.NotifyAllPropertiesChanged();
        }

        /// <inheritdoc />
        public void ReplaceDiscoveredCameras(ICameraCollection cameras)
        {
            this.discoveredCameras = cameras;
        }

        /// <inheritdoc/>
        public override async Task OnLoadedAsync()
        {
            // Resets the entry on every load so the status and text of a previous visit do not
            // show.
            await base.OnLoadedAsync();
            this.Status = CameraItemStatus.Ok;
            this.SearchString = string.Empty;
            // The rebuild runs on the thread pool because the filtering service call can be slow.
            await Task.Run(() => this.UpdateFilteredInternetCameras());
            // Subscribes after the first rebuild. A store change during that rebuild is not
            // replayed, and each load adds one subscription that OnUnloaded removes.
            this.internetSiteStore.IsCollectionChanged += this.OnInternetCameraStoreUpdated;
        }

        /// <inheritdoc/>
        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // Pairs with the subscription in OnLoadedAsync; without it, store changes would keep
            // rebuilding an unloaded item.
            this.internetSiteStore.IsCollectionChanged -= this.OnInternetCameraStoreUpdated;
        }

        private void UpdateFilteredInternetCameras()
        {
            // Only the flag check and set are locked, so the service call below runs outside the
            // lock. A call that arrives while the flag is set is dropped, not queued.
            lock (this.syncRoot)
            {
                if (this.isUpdatingFilteredInternetCameras)
                {
                    return;
                }

                this.isUpdatingFilteredInternetCameras = true;
            }

            // Receives NotifyAllPropertiesChanged as a callback, which lets the service raise
            // notifications while it works.
            var newInternetCameras =
                this.camerasFromOtherSitesService.GenerateFilteredCameraList(
                    this.InternetSites,
                    this.discoveredCameras,
                    this.NotifyAllPropertiesChanged);
            lock (this.syncRoot)
            {
                // Merges rather than replaces, so entries already shown keep their instances and
                // their IsChecked state. With shown {A, B} and new {B, C}, C is added, A is
                // removed, and the B instance already shown is kept.
                var internetCameraViewModels = this.FilteredInternetCameras.ToList();

                // Add new cameras to list of filtered internet cameras. This is done if the camera
                // does not exist in list.
                foreach (var camera in newInternetCameras)
                {
                    if (!internetCameraViewModels.Contains(c => c.Equals(camera)))
                    {
                        internetCameraViewModels.Add(camera);
                    }
                }

                // Remove cameras from filtered list if it doesn't exist in second list.
                foreach (var camera in internetCameraViewModels.ToList())
                {
                    // Equality is decided by the view models' own Equals, so the merge depends on
                    // how that is implemented.
                    if (!newInternetCameras.Contains(c => c.Equals(camera)))
                    {
                        internetCameraViewModels.Remove(camera);
                    }
                }

                // The merged copy is assigned as a new list, for the same snapshot reason as in
                // UpdateDiscoveredCamera.
                this.FilteredInternetCameras = new List<IInternetCameraViewModel>(internetCameraViewModels);
            }

            this.NotifyAllPropertiesChanged();

            // The flag is cleared only after the notification. An exception in the service call or
            // the merge leaves it set, and later rebuilds return early.
            lock (this.syncRoot)
            {
                this.isUpdatingFilteredInternetCameras = false;
            }
        }

        private string ParseAddressFromSearchString()
        {
            // Each removal assigns SearchString and so re-enters its setter, which reparses Port
            // and Address from the shortened text.
            this.RemoveAddressPrefix();
            this.RemoveSlashSuffix();

            // Whitespace-only text gives an empty Address; otherwise everything before the first
            // colon is taken, trimmed.
            return !string.IsNullOrWhiteSpace(this.SearchString)
                ? this.SearchString.Split(PortSeparator)[0].Trim()
                : string.Empty;
        }

        private int ParsePortFromSearchString()
        {
            if (string.IsNullOrWhiteSpace(this.SearchString))
            {
                return 80;
            }

            // Split is on every colon, so text with more than one colon, such as an IPv6 address,
            // has more than two parts and falls back to port 80.
            string[] split = this.SearchString.Split(PortSeparator);

            // Checks so the format is http://IP:Port, else http://IP returns 80.
            if (split.Length == 2 && !string.IsNullOrWhiteSpace(split[1]))
            {
                int port;
                if (int.TryParse(split[1].Trim(), out port))
                {
                    return port;
                }
            }

            return 80;
        }

        private void RemoveAddressPrefix()
        {
            // Reads SearchString with no null check, so the setter's parsing expects a non-null
            // value.
            if (this.SearchString.StartsWith(AddressPrefix, StringComparison.OrdinalIgnoreCase))
            {
                this.SearchString = this.SearchString.Substring(AddressPrefix.Length);
            }
        }

        private void RemoveSlashSuffix()
        {
            if (this.SearchString.EndsWith(Slash, StringComparison.OrdinalIgnoreCase))
            {
                // Removes one trailing slash per call; the nested setter call removes any further
                // slash.
                this.SearchString = this.SearchString.Substring(0, this.SearchString.Length - Slash.Length);
            }
        }

        private void OnInternetCameraStoreUpdated(object sender, EventArgs e)
        {
            this.UpdateFilteredInternetCameras();
        }

        private void CheckUnCheckItem()
        {
            this.SelectedCamera.IsChecked = !this.SelectedCamera.IsChecked;
        }

        private void ClearAddress()
        {
            this.wpfKeyboard.ClearFocus();
            this.Status = CameraItemStatus.Ok;
            this.SearchString = string.Empty;
        }

        private void Cancel()
        {
            // Only an add in progress can be cancelled. While Canceling, the status is left alone
            // so the await in AddManualAddressCameraAsync can move it to Canceled.
            if (this.Status == CameraItemStatus.Working)
            {
                // The token reaches the security-mode and credential steps, whose cancellation
                // surfaces as OperationCanceledException.
                this.tokenSource?.Cancel();
                this.Status = CameraItemStatus.Canceling;
            }
            else if (this.Status != CameraItemStatus.Canceling)
            {
                // From any state other than Working or Canceling, cancel just returns the entry to
                // Ok.
                this.Status = CameraItemStatus.Ok;
            }

            this.wpfKeyboard.ClearFocus();
        }

        private bool CanAddCamera()
        {
            // Whitespace-only text counts as empty, so a blank address with nothing checked keeps
            // the command disabled.
            return !string.IsNullOrWhiteSpace(this.SearchString) || this.IsAnyCameraSelected;
        }

        private async Task AddCameraFromOtherSiteAsync(IInternetCameraViewModel selectedCamera)
        {
            var camera = selectedCamera.Camera;
            // Asks for a connection for one camera and takes the first result; no token is passed,
            // so this lookup cannot be cancelled.
            var asyncDeviceInformation = this.internetSiteConnectionService
                .GetConnections(new[] { camera }, CancellationToken.None).FirstOrDefault();

            // When no connection comes back, the camera is skipped silently and the loop moves on
            // to the next checked camera.
            if (asyncDeviceInformation == null)
            {
                return;
            }

            // Waits for the connection details before appending, so each remote camera is appended
            // only once its connection is resolved.
            var deviceConnectionInfo = await asyncDeviceInformation.DeviceConnectionInfoTask;
            this.appendDiscoveredItem(
                deviceConnectionInfo,
                new InternetCameraInfo(
                    camera.SerialNumber,
                    selectedCamera.SiteName,
                    camera.Name,
                    camera.HostName,
                    (camera.ExternalAddress?.ToString()) ?? camera.ManualAddress,
                    camera.ExternalPort ?? camera.ManualPort,
                    camera.VideoSource,
                    true));
        }

        private Task AddCamerasAsync()
        {
            // Checked remote cameras take priority; the typed address is used only when none is
            // checked.
            return !this.IsAnyCameraSelected
                ? this.AddManualAddressCameraAsync()
                : this.AddRemoteCamerasAsync(this.FilteredInternetCameras.Where(i => i.IsChecked).Reverse());
        }

        private async Task AddRemoteCamerasAsync(IEnumerable<IInternetCameraViewModel> remoteCameras)
        {
            // Working clears focus through the Status setter. No token source is created on this
            // path, so Cancel cannot stop it.
            this.Status = CameraItemStatus.Working;
            this.IsPopupOpen = false;

            try
            {
                // Reversed to add items in correct order.
                foreach (var camera in remoteCameras)
                {
                    await this.AddCameraFromOtherSiteAsync(camera);
                }
            }
            finally
            {
                // In the finally block, so the status returns to Ok even if one of the remote
                // additions throws.
                this.Status = CameraItemStatus.Ok;
            }
        }

        private async Task AddManualAddressCameraAsync()
        {
            Log.Info($"Adding Camera {this.Address}:{this.Port}");

            // Validates the joined "address:port" text before any network call; invalid input only
            // shows the error status.
            if (!AddressValidator.IsValid(this.Address + ':' + this.Port))
            {
                Log.Info($@"Invalid address {this.Address}:{this.Port}");
                this.Status = CameraItemStatus.Error;
                return;
            }

            // The popup closes before the long-running steps start.
            this.IsPopupOpen = false;
            this.Status = CameraItemStatus.Working;
            // A new source is created for each manual add, and the one from the previous add is
            // replaced without disposal, as the suppression on the class allows.
            this.tokenSource = new CancellationTokenSource();

            try
            {
                await this.CreateCameraItemsAsync(this.tokenSource.Token);
            }
            catch (DigestNotSupportedException ex)
            {
                Log.Warn($@"Camera does not support Digest {this.Address}:{this.Port}, {ex}");
                this.Status = CameraItemStatus.Error;
                // Status is set to Error first so that CreateInvalidItem can overwrite it with Ok
                // or AlreadyAvailable depending on whether the item was appended.
                this.CreateInvalidItem(CameraItemStatus.NotSupported);
            }
            catch (InvalidCredentialsException ex)
            {
                Log.Warn($@"Invalid password on camera {this.Address}:{this.Port}, {ex}");
                this.Status = CameraItemStatus.InvalidCredentials;
                // The serial from the exception lets the password item identify the camera;
                // CreatePasswordItem then overwrites the InvalidCredentials status with its own
                // result.
                this.CreatePasswordItem(ex.SerialNumber);
            }
            catch (VapixException ex)
            {
                Log.Warn($@"Unable to add camera {this.Address}:{this.Port}, {ex}");
                this.Status = CameraItemStatus.Error;
            }
            catch (OperationCanceledException)
            {
                // Exceptions of other types are not caught here and leave the status at Working.
                this.Status = CameraItemStatus.Canceled;
            }
        }

        private async Task CreateCameraItemsAsync(CancellationToken ct)
        {
            // The security mode probe may report a different port than the one typed, for example
            // when the camera is reached over HTTPS.
            var securityModeInfo = await this.securityModeService.GetSecurityModeInfoAsync(this.Address, this.Port, ct);
            // Port is updated so that the later items and the status messages use the port the
            // camera actually answered on.
            this.Port = securityModeInfo.Port;

            var networkCredential = await this.credentialsVerifier.GetCorrectAdminCredentialsAsync(this.Address, securityModeInfo, this.suggestedCredentials, ct);
            // Passes CancellationToken.None, so once credentials are verified this step is no
            // longer stopped by Cancel.
            var addCameraInfo = await this.parameterService.GetCameraInfoAsync(this.Address, securityModeInfo, networkCredential, CancellationToken.None);
            this.CreateCameraItem(addCameraInfo);
        }

        private void CreateCameraItem(AddCameraInfo addCameraInfo)
        {
            // A null result means the camera information could not be used; the entry becomes an
            // invalid item marked NotSupported, without camera details.
            if (addCameraInfo == null)
            {
                this.CreateInvalidItem(CameraItemStatus.NotSupported);
                return;
            }

            // The checks run in order: unsupported firmware, then missing local storage. Only a
            // camera that passes both gets real camera items.
            if (SupportedFirmwareVersionChecker.IsSupported(addCameraInfo.FirmwareVersion, addCameraInfo.ProductType) == FirmwareVersionStatus.NotSupported)
            {
                this.CreateInvalidItem(CameraItemStatus.InvalidFirmware, addCameraInfo);
                return;
            }

            if (!addCameraInfo.HasLocalStorage)
            {
                this.CreateInvalidItem(CameraItemStatus.NoLocalStorage, addCameraInfo);
                return;
            }

            this.CreateCameraItems(addCameraInfo);
        }

        private void CreateCameraItems(AddCameraInfo addCameraInfo)
        {
            // VideoSourceCount is cast to int, so a count of zero skips the loop and ends in
            // AlreadyAvailable.
            var videoSourceCount = (int)addCameraInfo.VideoSourceCount;
            bool cameraAdded = false;
            // Walks from the highest video source index down to 0, so items are appended in
            // reverse index order.
            for (int i = videoSourceCount - 1; i >= 0; i--)
            {
                // When true, every video source gets an item regardless of its view area setting.
                // Example: four sources on a device that is not a multiple-view device gives items
                // for indices 3, 2, 1 and 0.
                var createCameraItem = videoSourceCount > 1 && !addCameraInfo.IsMultipleViewDevice;
                // Otherwise only sources whose view area entry is true get an item. ElementAt
                // needs at least videoSourceCount entries.
                var isVideoSourceEnabled = addCameraInfo.ViewAreaEnabledParameters.ElementAt(i);

                if (createCameraItem || isVideoSourceEnabled)
                {
                    var parameters = new CameraItemViewModelParameters(addCameraInfo, (uint)i, videoSourceCount);
                    // One successful append is enough for the OR below to report the camera as
                    // added, even if other sources were already listed.
                    var isDeviceAdded = this.appendCameraItem(parameters);
                    cameraAdded |= isDeviceAdded;
                }
            }

            // Clearing the text re-enters the SearchString setter, which resets Address and Port
            // to the empty defaults for the next entry.
            if (cameraAdded)
            {
                this.SearchString = string.Empty;
                this.Status = CameraItemStatus.Ok;
                return;
            }

            // Reached when no source was appended, either because every append returned false or
            // because no source qualified.
            this.Status = CameraItemStatus.AlreadyAvailable;
        }

        private void CreatePasswordItem(string serialNumber)
        {
            var parameters =
                new PasswordItemViewModelParameters(this.Address, this.Port, serialNumber, this.appendCameraItem, this.appendInvalidItem);
            // The append delegates are passed on so the password item can create the real or
            // invalid items once a password is entered.
            if (this.appendPasswordItem(parameters))
            {
                this.SearchString = string.Empty;
                this.Status = CameraItemStatus.Ok;
                return;
            }

            this.Status = CameraItemStatus.AlreadyAvailable;
        }

        private void CreateInvalidItem(CameraItemStatus status, AddCameraInfo addCameraInfo = null)
        {
            // The details are null for the NotSupported paths and set for the firmware and storage
            // paths.
            var parameters = new InvalidItemViewModelParameters(this.Address, this.Port, addCameraInfo, status);
            if (this.appendInvalidItem(parameters))
            {
                this.SearchString = string.Empty;
                this.Status = CameraItemStatus.Ok;
                return;
            }

            this.Status = CameraItemStatus.AlreadyAvailable;
        }
    }
}
