/*
 * Backs the list entry where a user types a camera address or checks cameras found on other
 * internet sites, and turns a typed address into new list items. Typing into SearchString parses
 * Address and Port. The add command validates them, asks the security mode service for the port to
 * use, finds admin credentials among the suggested ones and reads camera info. It then hands item
 * parameters to the camera, password or invalid-item callback supplied by the owner. Status drives
 * the displayed message, and each change re-notifies all properties. The filtered internet camera
 * list is rebuilt from the site store on load and on store changes, pruned as cameras are
 * discovered, and swapped whole under syncRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Extensions;
using Axis.UI.Mvvm;
using Axis.Vapix;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Devices.Credentials;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Properties;
using CameraCompanion.SecurityMode;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Cameras.AddCameras.Items
{
    internal class AddCameraItemViewModel : ViewModelBase, IAddCameraItemViewModel
    {
        private const char PortSeparator = ':';
        private const string AddressPrefix = "http://";
        private const string Slash = "/";

        /// <summary>
        /// Guards the update flag and each replacement of FilteredInternetCameras, which can be
        /// rebuilt on a worker task from OnLoadedAsync or from a store event while discovery
        /// updates arrive.
        /// </summary>
        private readonly object syncRoot = new object();
        
        private readonly IWpfKeyboard wpfKeyboard;
        private readonly ICredentialsVerifier credentialsVerifier;
        private readonly IParameterService parameterService;
        private readonly ICredentialsProposer credentialsProposer;
        private readonly IInternetSiteStore internetSiteStore;
        private readonly ICamerasFromOtherSitesService camerasFromOtherSitesService;
        private readonly ISecurityModeService securityModeService;
        /// <summary>
        /// Owner-supplied callbacks; each returns true when it adds an item, and this class turns a
        /// false result into status AlreadyAvailable.
        /// </summary>
        private readonly Func<CameraItemParameters, bool> appendCameraItem;
        private readonly Func<PasswordItemParameters, bool> appendPasswordItem;
        private readonly Func<InvalidItemParameters, bool> appendInvalidItem;

        /// <summary>
        /// Set while a rebuild runs, so an overlapping call returns at once instead of starting a
        /// second rebuild.
        /// </summary>
        private bool isUpdatingFilteredInternetCameras;
        private IList<NetworkCredential> suggestedCredentials;
        private ICameraCollection discoveredCameras;
        /// <summary>
        /// Created anew for each add attempt; Cancel signals it only while Status is Working.
        /// </summary>
        private CancellationTokenSource tokenSource;

        public AddCameraItemViewModel(AddCameraItemViewModelParameters parameters, IWpfKeyboard wpfKeyboard, ICredentialsVerifier credentialsVerifier, IParameterService parameterService, 
            ICredentialsProposer credentialsProposer, IInternetSiteStore internetSiteStore, ICamerasFromOtherSitesService camerasFromOtherSitesService, ISecurityModeService securityModeService)
        {
            Parameter.RequiresNotNull(parameters);

            AddCameraCommand = new RelayCommandAsync(AddManualAddressCameraAsync, CanAddCamera);
            CancelCommand = new RelayCommand(Cancel);
            ClearAddressCommand = new RelayCommand(ClearAddress);
            suggestedCredentials = new List<NetworkCredential>();
            discoveredCameras = new CameraCollection();
            FilteredInternetCameras = new List<IInternetCameraViewModel>();

            appendCameraItem = parameters.AppendCameraItem;
            appendPasswordItem = parameters.AppendPasswordItem;
            appendInvalidItem = parameters.AppendInvalidItem;
            this.wpfKeyboard = wpfKeyboard;
            this.credentialsVerifier = credentialsVerifier;
            this.parameterService = parameterService;
            this.credentialsProposer = credentialsProposer;
            this.internetSiteStore = internetSiteStore;
            this.camerasFromOtherSitesService = camerasFromOtherSitesService;
            this.securityModeService = securityModeService;

            Status = CameraItemStatus.Ok;
            CheckUncheckCommand = new RelayCommand(CheckUnCheckItem, () => SelectedCamera != null);
        }

        /// <summary>
        /// Subscriptions are discarded and the event is never raised, matching IsSelected, which
        /// always reads false.
        /// </summary>
        public event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged
        {
            add { }
            remove { }
        }

        public RelayCommandAsync AddCameraCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand CheckUncheckCommand { get; }
        public ICommand ClearAddressCommand { get; }

        public IEnumerable<IInternetCameraViewModel> FilteredInternetCameras { get; private set; }

        /// <summary>
        /// Singular text only for exactly one checked camera; zero and counts above one use the
        /// plural text formatted with the count, e.g. 3 checked gives the plural text with 3.
        /// </summary>
        public string CameraSelectionText
        {
            get
            {
                int numCheckedValues = NumberOfCheckedInternetCameras;
                if (numCheckedValues == 1)
                {
                    return Resources.AddCameraItem_SelectedPopup_Singular;
                }
                return Resources.AddCameraItem_SelectedPopup_Plural.FormatUI(numCheckedValues);
            }
        }

        public string SearchString
        {
            get => Get<string>();
            set
            {
                if (value != SearchString)
                {
                    Status = CameraItemStatus.Ok;
                }
                Set(value);
                Port = ParsePortFromSearchString();
                Address = ParseAddressFromSearchString();
            }
        }

        public IInternetCameraViewModel SelectedCamera
        {
            get => Get<IInternetCameraViewModel>();
            set => Set(value);
        }

        /// <summary>
        /// An empty filtered list gives the no-internet-cameras text. Otherwise one checked, more
        /// than one checked and none checked each pick their own text.
        /// </summary>
        public string ToolTip
        {
            get
            {
                int numCheckedInternetCameras = NumberOfCheckedInternetCameras;
                if (!FilteredInternetCameras.Any())
                {
                    return Resources.AddCameraItemViewModel_ToolTip_WithoutInternetCameras;
                }
                if (numCheckedInternetCameras == 1)
                {
                    return Resources.AddCameraItemViewModel_ToolTip_WithInternetCamerasSelected_Singular;
                }
                if (numCheckedInternetCameras > 1)
                {
                    return Resources.AddCameraItemViewModel_ToolTip_WithInternetCamerasSelected_Plural;
                }
                return Resources.AddCameraItemViewModel_ToolTip_WithInternetCameras;
            }
        }

        public bool IsAnyCameraSelected => FilteredInternetCameras.Any(camera => camera.IsChecked);

        /// <summary>
        /// Error and AlreadyAvailable name the address, with the port only when it is neither 80
        /// nor 443. InvalidCredentials shows no message here. Any other value, such as NotSupported
        /// or InvalidFirmware, reaches the default and throws.
        /// </summary>
        public string StatusMessage
        {
            get
            {
                switch (Status)
                {
                    case CameraItemStatus.Ok:
                        return string.Empty;
                    case CameraItemStatus.Working:
                        return Resources.AddCamera_Connecting;
                    case CameraItemStatus.Error:
                        return Resources.AddCamera_UnableToConnect.FormatUI(AddressAndNonDefaultPort);
                    case CameraItemStatus.InvalidCredentials:
                        return string.Empty;
                    case CameraItemStatus.AlreadyAvailable:
                        return Resources.AddCamera_AlreadyListed.FormatUI(AddressAndNonDefaultPort);
                    case CameraItemStatus.Canceling:
                        return Resources.AddCamera_Canceling;
                    case CameraItemStatus.Canceled:
                        return Resources.AddCamera_CanceledAction;
                    default:
                        throw Asserter.FailException("Unknown camera item status {0}", Status);
                }
            }
        }

        /// <summary>
        /// Every assignment notifies all properties because StatusMessage, ToolTip and other
        /// computed properties read Status; entering Working also clears keyboard focus.
        /// </summary>
        public CameraItemStatus Status
        {
            get => Get<CameraItemStatus>();
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
                if (Status == CameraItemStatus.Working)
                {
                    wpfKeyboard.ClearFocus();
                }
            }
        }

        /// <summary>
        /// Fixed values mark this as the manual-add entry: never selected, no internet camera info,
        /// flagged as manually added; FilterVisibility stores an assigned value but always reads
        /// Visible.
        /// </summary>
        public bool IsSelected { get => false; set { } }
        public string Address { get => Get<string>(); private set => Set(value); }
        public uint Port { get => Get<uint>(); private set => Set(value); }
        public InternetCameraInfo InternetCameraInfo => null;
        public Visibility FilterVisibility { get => Visibility.Visible; set => Set(value); }
        public string SerialNumber => "AddCameraItem";
        public bool IsManuallyAdded => true;

        public string Title => Resources.AddCamera_AddCameraManually;

        private IEnumerable<InternetSite> InternetSites => internetSiteStore.GetSites();
        private string AddressAndNonDefaultPort
        {
            get
            {
                if (Port == 80 || Port == 443) { return Address; }
                return $"{Address}{PortSeparator}{Port}";
            }
        }

        private int NumberOfCheckedInternetCameras => FilteredInternetCameras.Count(c => c.IsChecked);

        public object[] GetFilterableObjects() => new object[0];

        /// <summary>
        /// Returns false and keeps the current suggestions when one of them already uses this
        /// password; otherwise replaces the whole list with the proposer's suggestions for it and
        /// returns true.
        /// </summary>
        public bool RefreshSuggestedCredentials(string password)
        {
            if (suggestedCredentials.Any(s => s.Password == password))
            {
                return false;
            }
            
            suggestedCredentials = credentialsProposer.CreateSuggestedCredentials(password, true);
            return true;
        }

        /// <summary>
        /// Records the camera as discovered, then drops internet entries for the same device: a
        /// matching serial, plus a matching video source index when the camera carries internet
        /// info. Without that info, every entry with the serial goes, e.g. all four sources of a
        /// four-source device.
        /// </summary>
        public void UpdateDiscoveredCamera(IItemViewModel camera)
        {
            if (!discoveredCameras.Contains(camera))
            {
                discoveredCameras.Add(camera);
            }

            lock (syncRoot)
            {
                var internetCameras = FilteredInternetCameras.ToList();
                foreach (var c in internetCameras.Where(c => camera.SerialNumber == c.Serial).Where(c => camera.InternetCameraInfo == null || camera.InternetCameraInfo.VideoSourceIndex == c.VideoSourceIndex).ToList())
                {
                    internetCameras.Remove(c);
                }

                // A new list is built rather than editing the current one, so code enumerating the
                // previous list is not affected.
                FilteredInternetCameras = new List<IInternetCameraViewModel>(internetCameras);
            }

            NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Swaps the reference only; the filtered list is not recomputed until the next rebuild
        /// reads it.
        /// </summary>
        public void ReplaceDiscoveredCameras(ICameraCollection cameras)
        {
            discoveredCameras = cameras;
        }

        /// <summary>
        /// Resets status and address, builds the internet camera list on a worker thread, and only
        /// then subscribes to store changes; OnUnloaded removes the same handler.
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();
            
            Status = CameraItemStatus.Ok;
            SearchString = string.Empty;

            await Task.Run(() =>
            {
                UpdateFilteredInternetCameras();
            });
            
            internetSiteStore.IsCollectionChanged += OnInternetCameraStoreUpdated;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            internetSiteStore.IsCollectionChanged -= OnInternetCameraStoreUpdated;
        }

        private string ParseAddressFromSearchString()
        {
            RemoveAddressPrefix();
            RemoveSlashSuffix();
            if (!string.IsNullOrWhiteSpace(SearchString))
            {
                return SearchString.Split(PortSeparator)[0].Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// Falls back to 80 unless the text splits on ':' into exactly two parts with a number
        /// after the colon. "cam:8080" gives 8080, while "cam", "cam:", "cam:x" and "a:b:c" give
        /// 80. Numbers beyond the uint range also fail to parse and give 80.
        /// </summary>
        private uint ParsePortFromSearchString()
        {
            if (string.IsNullOrWhiteSpace(SearchString))
            {
                return 80;
            }

            var subStrings = SearchString.Split(PortSeparator);
            uint port;
            if (subStrings.Length == 2 && !string.IsNullOrWhiteSpace(subStrings[1]) &&
                uint.TryParse(subStrings[1].Trim(), out port))
            {
                return port;
            }
            return 80;
        }

        /// <summary>
        /// Matches the prefix case-insensitively; assigning SearchString re-enters its setter,
        /// which reparses Port and Address from the shortened text.
        /// </summary>
        private void RemoveAddressPrefix()
        {
            if (SearchString.StartsWith(AddressPrefix, StringComparison.OrdinalIgnoreCase))
            {
                SearchString = SearchString.Substring(AddressPrefix.Length);
            }
        }

        /// <summary>
        /// Removes one slash per call, but the assignment re-enters the setter, so repeated
        /// trailing slashes are all stripped: "cam//" becomes "cam".
        /// </summary>
        private void RemoveSlashSuffix()
        {
            if (SearchString.EndsWith(Slash, StringComparison.OrdinalIgnoreCase))
            {
                SearchString = SearchString.Substring(0, SearchString.Length - Slash.Length);
            }
        }

        private void OnInternetCameraStoreUpdated(object sender, EventArgs e)
        {
            UpdateFilteredInternetCameras();
        }

        /// <summary>
        /// The flag is checked and set under the lock, so a call arriving during a rebuild returns
        /// without rebuilding. The list is generated outside the lock, with
        /// NotifyAllPropertiesChanged passed to the service as a callback. It is then merged by
        /// Equals: new entries are added and vanished ones removed. Old [A,B] and new [B,C] give
        /// [A,B,C], then [B,C], keeping the existing B instance.
        /// </summary>
        private void UpdateFilteredInternetCameras()
        {
            lock (syncRoot)
            {
                if (isUpdatingFilteredInternetCameras) { return; }
                isUpdatingFilteredInternetCameras = true;
            }
            
            var newFilteredCameras = camerasFromOtherSitesService.GenerateFilteredCameraList(InternetSites, discoveredCameras, NotifyAllPropertiesChanged);

            lock (syncRoot)
            {
                var filteredInternetCameras = FilteredInternetCameras.ToList();
                foreach (var camera in newFilteredCameras)
                {
                    if (!filteredInternetCameras.Contains(c=>c.Equals(camera)))
                    {
                        filteredInternetCameras.Add(camera);
                    }
                }

                foreach (var camera in filteredInternetCameras.ToList())
                {
                    if (!newFilteredCameras.Contains(c => c.Equals(camera)))
                    {
                        filteredInternetCameras.Remove(camera);
                    }
                }

                FilteredInternetCameras = new List<IInternetCameraViewModel>(filteredInternetCameras);
            }

            NotifyAllPropertiesChanged();
            // Cleared only after notification, so the flag still blocks other rebuilds until the
            // merged list has been announced.
            lock (syncRoot)
            {
                isUpdatingFilteredInternetCameras = false;
            }
        }

        private void CheckUnCheckItem()
        {
            SelectedCamera.IsChecked = !SelectedCamera.IsChecked;
        }

        private void ClearAddress()
        {
            wpfKeyboard.ClearFocus();
            Status = CameraItemStatus.Ok;
            SearchString = string.Empty;
        }

        /// <summary>
        /// While Working, signals the token and shows Canceling; the add method sets Canceled once
        /// the cancellation surfaces. While Canceling nothing changes, and any other status, such
        /// as Error, is reset to Ok. Focus is cleared in every case.
        /// </summary>
        private void Cancel()
        {
            if (Status == CameraItemStatus.Working)
            {
                tokenSource.Cancel();
                Status = CameraItemStatus.Canceling;
            }
            else if (Status != CameraItemStatus.Canceling)
            {
                Status = CameraItemStatus.Ok;
            }
            wpfKeyboard.ClearFocus();
        }

        /// <summary>
        /// Enabled by non-blank address text or by any checked internet camera.
        /// </summary>
        private bool CanAddCamera()
        {
            return !string.IsNullOrWhiteSpace(SearchString) || IsAnyCameraSelected;
        }

        /// <summary>
        /// Checks "address:port" before any network call and marks invalid text as Error. The
        /// specific handlers come before the general VapixException one. Unsupported Digest leads
        /// to a NotSupported invalid item, and wrong credentials lead to a password item for the
        /// reported serial. Those item helpers then replace the Error or InvalidCredentials status
        /// with Ok or AlreadyAvailable.
        /// </summary>
        private async Task AddManualAddressCameraAsync()
        {
            Log.Info("Adding Camera {0}:{1}", Address, Port);
            if (!AddressValidator.IsValid($"{Address}{PortSeparator}{Port}"))
            {
                Log.Info("Invalid address {0}:{1}", Address, Port);
                Status = CameraItemStatus.Error;
                return;
            }

            Status = CameraItemStatus.Working;
            // A fresh source per attempt, so an earlier cancellation does not affect this one.
            tokenSource = new CancellationTokenSource();
            try
            {
                await CreateCameraItemsAsync(tokenSource.Token);
            }
            catch (DigestNotSupportedException vue)
            {
                Log.Warn("Camera does not support Digest {0}:{1}, {2}", Address, Port, vue);
                Status = CameraItemStatus.Error;
                CreateInvalidItem(CameraItemStatus.NotSupported);
            }
            catch (InvalidCredentialsException vie)
            {
                Log.Warn("Invalid password on camera {0}:{1}, {2}", Address, Port, vie);
                Status = CameraItemStatus.InvalidCredentials;
                CreatePasswordItem(vie.SerialNumber);
            }
            catch (VapixException ve)
            {
                Log.Warn("Unable to add camera {0}:{1}, {2}", Address, Port, ve);
                Status = CameraItemStatus.Error;
            }
            catch (OperationCanceledException)
            {
                Status = CameraItemStatus.Canceled;
            }
        }

        /// <summary>
        /// The security mode lookup, given the typed port and 443, yields the port used afterwards
        /// and written back to Port. Credentials are checked against that mode, and only then is
        /// camera info read. That read uses CancellationToken.None, so canceling no longer
        /// interrupts it.
        /// </summary>
        private async Task CreateCameraItemsAsync(CancellationToken ct)
        {
            var securityMode = await securityModeService.GetSecurityModeInfoAsync(Address, Port, 443, ct);
            Port = securityMode.Port;
            var correctAdminCredentials = await credentialsVerifier.GetCorrectAdminCredentialsAsync(Address, securityMode, suggestedCredentials, ct);
            var addCameraInfo = await parameterService.GetCameraInfoAsync(Address, securityMode, correctAdminCredentials, CancellationToken.None);
            CreateCameraItem(addCameraInfo);
        }

        /// <summary>
        /// Null info becomes a NotSupported invalid item, and unsupported firmware becomes an
        /// InvalidFirmware invalid item carrying the info; only supported cameras get camera items.
        /// </summary>
        private void CreateCameraItem(AddCameraInfo addCameraInfo)
        {
            if (addCameraInfo == null)
            {
                CreateInvalidItem(CameraItemStatus.NotSupported);
                return;
            }
            if (SupportedFirmwareVersionChecker.IsSupported(addCameraInfo.FirmwareVersion, addCameraInfo.ProductType) ==
                FirmwareVersionStatus.NotSupported)
            {
                CreateInvalidItem(CameraItemStatus.InvalidFirmware, addCameraInfo);
                return;
            }
            CreateCameraItems(addCameraInfo);
        }

        /// <summary>
        /// Walks video sources from the highest index down. On a device with several sources that
        /// is not a multiple-view device, every source is appended; otherwise a source is appended
        /// only when its view area flag is set. Four sources, not multiple-view, give items 3, 2,
        /// 1, 0, while a single-source camera needs flag 0 set. If no append returns true,
        /// including when none was tried, Status becomes AlreadyAvailable; otherwise the address is
        /// cleared and Status is Ok.
        /// </summary>
        private void CreateCameraItems(AddCameraInfo addCameraInfo)
        {
            var videoSourceCount = addCameraInfo.VideoSourceCount;

            var creationOfCameraItemsSuccessful = false;
            for (var videoSourceIndex = videoSourceCount - 1; videoSourceIndex >= 0; videoSourceIndex--)
            {
                var shouldBeDisplayed = videoSourceCount > 1 && !addCameraInfo.IsMultipleViewDevice;
                var isViewAreaEnabled = addCameraInfo.ViewAreaEnabledParameters.ElementAt(videoSourceIndex);
                if (shouldBeDisplayed || isViewAreaEnabled)
                {
                    var parameters = new CameraItemParameters(addCameraInfo, (uint)videoSourceIndex, videoSourceCount, null, string.Empty, true);
                    var createCameraItemSucceeded = appendCameraItem(parameters);
                    creationOfCameraItemsSuccessful |= createCameraItemSucceeded;
                }
            }

            if (creationOfCameraItemsSuccessful)
            {
                SearchString = string.Empty;
                Status = CameraItemStatus.Ok;
            }
            else
            {
                Status = CameraItemStatus.AlreadyAvailable;
            }
        }

        private void CreatePasswordItem(string serialNumber)
        {
            // The camera and invalid-item callbacks are forwarded inside the parameters, with no
            // internet camera info.
            var parameters = new PasswordItemParameters(Address, Port, serialNumber, appendCameraItem, appendInvalidItem, null, true);
            var createPasswordItemSucceeded = appendPasswordItem(parameters);
            if (createPasswordItemSucceeded)
            {
                SearchString = string.Empty;
                Status = CameraItemStatus.Ok;
            }
            else
            {
                Status = CameraItemStatus.AlreadyAvailable;
            }
        }

        /// <summary>
        /// Called here only with NotSupported or InvalidFirmware, the two statuses
        /// InvalidItemParameters accepts.
        /// </summary>
        private void CreateInvalidItem(CameraItemStatus status, AddCameraInfo addCameraInfo = null)
        {
            var parameters = new InvalidItemParameters(Address, Port, addCameraInfo, status, null, true);
            var itemCreated = appendInvalidItem(parameters);
            if (itemCreated)
            {
                SearchString = string.Empty;
                Status = CameraItemStatus.Ok;
            }
            else
            {
                Status = CameraItemStatus.AlreadyAvailable;
            }
        }
    }
}
