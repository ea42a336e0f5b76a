/*
 * Shows a discovered camera in the add-camera search results and works out how it can be added.
 * ConnectAsync runs TryConnectAsync: a local item is contacted directly, and an item from another
 * site first tries remote-access login, then falls back to its external address. Each path ends by
 * handing a parameter object to one of three caller-supplied append delegates, for a camera,
 * password or invalid item, and turns the result into a CameraItemStatus. The status is shown
 * through StatusMessage. A shared cancellation token source and a password pair let
 * ResetPasswordAndCancelConnect stop a running attempt and restart it with a new password.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Vapix;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Credentials;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.LogIn;
using CameraCompanion.Properties;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.SecurityMode;
using CameraCompanion.Wrappers.Vapix.Users;
using Common.Settings;

namespace CameraCompanion.Cameras.AddCameras.Items
{
    /// <summary>
    /// Represents a device (camera or video encoder) that has been discovered by the
    /// network discover. It is of suitable class to be put in the result of discovery.
    /// </summary>
    internal class DiscoveredItemViewModel : ViewModelBase, IDiscoveredItemViewModel
    {
        /// <summary>
        /// Joins address and port in AddressAndNonDefaultPort, for example "cam.local:8080".
        /// </summary>
        private const char PortSeparator = ':';

        private readonly ICredentialsVerifier credentialsVerifier;
        private readonly IParameterService parameterService;
        private readonly ICredentialsProposer credentialsProposer;
        private readonly IDeviceLogInService deviceLogInService;
        private readonly Func<CameraItemParameters, bool> appendCameraItem;
        private readonly Func<PasswordItemParameters, bool> appendPasswordItem;
        private readonly Func<InvalidItemParameters, bool> appendInvalidItem;
        private readonly IAdminUserNameSetting adminUserName;
        private readonly IConnectionInfoConverter connectionInfoConverter;
        private readonly ISecurityModeService securityModeService;
        private readonly IUsersClientWrapper usersClientWrapper;

        /// <summary>
        /// Token source for the current connect run. ConnectAsync replaces it on every run, and
        /// ResetPasswordAndCancelConnect cancels whichever one is current.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "connectCancellationTokenSource gets created and disposed in ConnectAsync.")]
        private CancellationTokenSource connectCancellationTokenSource;

        /// <summary>
        /// Password in use before the last ResetPasswordAndCancelConnect. It starts as null, and
        /// the remote-access path compares it with password to decide whether a cancellation means
        /// "restart with the new password".
        /// </summary>
        private string oldPassword;
        private string password;
        /// <summary>
        /// True while ConnectAsync is awaiting, so OnLoadedAsync does not start a second run
        /// alongside one already in progress.
        /// </summary>
        private bool isConnecting = false;
        /// <summary>
        /// Limits ContactCameraAsync to one default-user setup per instance. Nothing here clears
        /// it, so a second UserSetupRequiredException returns Error instead of recursing again.
        /// </summary>
        private bool userSetupPerformed = false;

        /// <summary>
        /// Instantiate a new instance of the <see cref="DiscoveredItemViewModel"/> class.
        /// </summary>
        /// <param name="parameters">Parameters that is needed to add an item.</param>
        /// <param name="credentialsVerifier">The credentials verifier.</param>
        /// <param name="parameterService">The parameter service.</param>
        /// <param name="credentialsProposer">The credentials proposer.</param>
        /// <param name="deviceLogInService">The device LogIn service.</param>
        /// <param name="adminUserName">The admin username setting.</param>
        /// <param name="connectionInfoConverter">The connection information converter.</param>
        /// <param name="securityModeService">The security mode service.</param>
        /// <param name="usersClientWrapper"> The users client wrapper. </param>
        public DiscoveredItemViewModel(DiscoveredItemParameters parameters, ICredentialsVerifier credentialsVerifier, IParameterService parameterService, ICredentialsProposer credentialsProposer, IDeviceLogInService deviceLogInService, IAdminUserNameSetting adminUserName, IConnectionInfoConverter connectionInfoConverter, ISecurityModeService securityModeService, IUsersClientWrapper usersClientWrapper)
        {
            // Only the parameters object is checked here; the services are stored as given. Its
            // own constructor has already rejected a blank address and null append delegates.
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            this.appendCameraItem = parameters.AppendCameraItem;
            this.appendPasswordItem = parameters.AppendPasswordItem;
            this.appendInvalidItem = parameters.AppendInvalidItem;
            // Initial password used to build suggested credentials. ResetPasswordAndCancelConnect
            // can later replace it.
            this.password = parameters.Password;

            // Address and Port are mutable because the external, remote-access and security-mode
            // steps rewrite them while connecting.
            this.Address = parameters.Address;
            this.Port = parameters.Port;
            this.SerialNumber = parameters.SerialNumber;
            this.InternetCameraInfo = parameters.InternetCameraInfo;
            this.IsAddedFromOtherSite = parameters.IsAddedFromOtherSite;
            this.IsManuallyAdded = parameters.IsManuallyAdded;
            this.credentialsVerifier = credentialsVerifier;
            this.parameterService = parameterService;
            this.credentialsProposer = credentialsProposer;
            this.deviceLogInService = deviceLogInService;
            this.adminUserName = adminUserName;
            this.connectionInfoConverter = connectionInfoConverter;
            this.securityModeService = securityModeService;
            this.usersClientWrapper = usersClientWrapper;

            // Starts at Ok, which gives an empty StatusMessage until a connect run sets Working.
            this.Status = CameraItemStatus.Ok;
        }

        /// <inheritdoc/>
        public event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged
        {
            // Subscriptions are discarded and the event is never raised, because this item cannot
            // be selected (IsSelected is always false).
            add { }
            remove { }
        }

        /// <inheritdoc/>
        public InternetCameraInfo InternetCameraInfo { get; }

        /// <inheritdoc/>
        public bool IsAddedFromOtherSite { get; }

        /// <inheritdoc/>
        public string Address { get; private set; }

        /// <inheritdoc/>
        public uint Port { get; private set; }

        /// <inheritdoc/>
        public Visibility FilterVisibility { get => Get<Visibility>(); set => Set(value); }

        /// <inheritdoc/>
        public string SerialNumber { get; }

        /// <inheritdoc/>
        public bool IsManuallyAdded { get; }

        /// <inheritdoc/>
        public string StatusMessage
        {
            get
            {
                // Status is the only input; every Status change notifies all properties, so this
                // text is re-read each time.
                switch (this.Status)
                {
                    case CameraItemStatus.Ok:
                        return string.Empty;
                    case CameraItemStatus.Working:
                        return Resources.AddCamera_Connecting;
                    case CameraItemStatus.Error:
                        // Includes the port only when it is not one of the default ports; see
                        // AddressAndNonDefaultPort.
                        return Resources.AddCamera_UnableToConnect.FormatUI(this.AddressAndNonDefaultPort);
                    // Invalid credentials show no text here, because a separate password item is
                    // appended for the user to act on.
                    case CameraItemStatus.InvalidCredentials:
                        return string.Empty;
                    case CameraItemStatus.AlreadyAvailable:
                        return Resources.AddCamera_AlreadyListed.FormatUI(this.AddressAndNonDefaultPort);
                    case CameraItemStatus.Canceling:
                        return Resources.AddCamera_Canceling;
                    case CameraItemStatus.Canceled:
                        return Resources.AddCamera_CanceledAction;
                    default:
                        // Any status without a case, such as NotSupported or InvalidFirmware, is
                        // logged and shown as empty text.
                        Log.Error("Unknown camera item status: {0}", this.Status);
                        return string.Empty;
                }
            }
        }

        /// <inheritdoc/>
        public CameraItemStatus Status { get => Get<CameraItemStatus>(); set { Set(value); this.NotifyAllPropertiesChanged(); } }

        /// <inheritdoc/>
        public bool IsSelected { get => false; set { } }

        /// <summary>
        /// Hides the port when it equals the HttpCameraOn80 or HttpsCameraOn443 port. Address
        /// "cam.local" with port 80 gives "cam.local", while port 8080 gives "cam.local:8080".
        /// </summary>
        private string AddressAndNonDefaultPort => (this.Port != HttpCameraOn80.Port && this.Port != HttpsCameraOn443.Port) ? this.Address + PortSeparator + this.Port : this.Address;

        /// <inheritdoc/>
        public override async Task OnLoadedAsync()
        {
            // If not calling ConnectAsync directly, check for connection attempt has already started.
            if (!this.isConnecting)
            {
                // ConnectAsync already sets Status itself; this assigns the same returned value
                // again.
                this.Status = await this.ConnectAsync();
            }
        }

        /// <inheritdoc/>
        public object[] GetFilterableObjects()
        {
            // Only the address is offered to the results filter, so text filtering never matches
            // on the serial number.
            return new object[]
            {
                this.Address
            };
        }

        /// <summary>
        /// Check if the camera has the right password and if it is already added to car or to site settings.
        /// If all is ok, then add the camera to the proper ObservableCollection in CarSettings or SiteSettings.
        /// </summary>
        /// <param name="ct">Cancellation token to be used if the task should be cancelled.</param>
        /// <returns>Camera item status, e.g. if it is possible to connect to the device.</returns>
        public async Task<CameraItemStatus> ContactCameraAsync(CancellationToken ct)
        {
            // Local contact path. It is also re-entered after default-user setup and from
            // AddExternalItemAsync with the external address.
            Log.Info("Adding Camera with address: {0}, serial: {1}", this.Address, this.SerialNumber);

            // Candidate credentials built from the current password; the verifier tries them in
            // turn until one works.
            var credentialList = this.credentialsProposer.CreateSuggestedCredentials(this.password, true);
            // Called outside the try, so any exception here, including cancellation, is not
            // converted into a status and reaches the caller.
            var securityModeInfo = await this.securityModeService.GetSecurityModeInfoAsync(this.Address, this.Port, HttpsCameraOn443.Port, ct);

            try
            {
                // Adopts the port chosen by the security mode check before any credential work, so
                // log lines and password or invalid items created in the catch blocks use that
                // port.
                this.Port = securityModeInfo.Port;

                var accessPassword = await this.credentialsVerifier.GetCorrectAdminCredentialsAsync(this.Address, securityModeInfo, credentialList, ct);
                // Reads the camera's model, firmware and video source information with the
                // verified admin credentials; HandleParameterAttempt then decides what to append.
                var addCameraInfo = await this.parameterService.GetCameraInfoAsync(this.Address, securityModeInfo, accessPassword, ct);

                return this.HandleParameterAttempt(addCameraInfo);
            }
            catch (UserSetupRequiredException ex)
            {
                // A second setup request after one setup was already done is treated as a plain
                // failure, which prevents endless recursion.
                if (this.userSetupPerformed)
                {
                    Log.Warn("Unable to add camera {0}:{1}, {2}", this.Address, this.Port, ex.Message);
                    return CameraItemStatus.Error;
                }

                Log.Info($"User setup required. Performing setup.");
                // Adds the default user with the default credentials. A VAPIX failure here ends
                // the attempt with Error.
                try
                {
                    // Use default password when adding the user.
                    await this.usersClientWrapper.AddDefaultRootUserAsync(this.Address, securityModeInfo, new NetworkCredential(DefaultCredentials.AxisUserName, DefaultCredentials.DefaultAxisPassword), ct);
                }
                catch (VapixException vapixEx)
                {
                    Log.Warn("Unable to add user to camera {0}:{1}, {2}", this.Address, this.Port, vapixEx.Message);
                    return CameraItemStatus.Error;
                }

                // Set only after a successful setup, and before the retry, so the recursive call
                // cannot trigger setup again.
                this.userSetupPerformed = true;

                // Retries the whole contact with the same token, now that the device has a user.
                return await this.ContactCameraAsync(ct);
            }
            catch (DigestNotSupportedException ex)
            {
                // Devices without Digest support are listed as invalid items with status
                // NotSupported.
                Log.Warn("Camera do not support Digest {0}:{1}, {2}", this.Address, this.Port, ex.Message);
                return this.CreateInvalidItem(CameraItemStatus.NotSupported);
            }
            catch (InvalidCredentialsException ex)
            {
                Log.Debug("Invalid password on camera {0}:{1}, {2}", this.Address, this.Port, ex.Message);
                // Appends a password item so the user can enter credentials. CreatePasswordItem
                // returns the current Status, which is Working during a connect run.
                var status = this.CreatePasswordItem(this.SerialNumber);
                
                // Working means the password item was appended, so it is reported as
                // InvalidCredentials. AlreadyAvailable passes through unchanged.
                return status == CameraItemStatus.Working ? CameraItemStatus.InvalidCredentials : status;
            }
            catch (VapixException ex)
            {
                Log.Warn("Unable to add camera {0}:{1}, {2}", this.Address, this.Port, ex.Message);
                return CameraItemStatus.Error;
            }
            catch (OperationCanceledException)
            {
                // Cancellation after the security mode step ends as Canceled; it is not rethrown.
                Log.Warn("Canceled connection attempt for {0}:{1}.", this.Address, this.Port);
                return CameraItemStatus.Canceled;
            }
        }

        /// <summary>
        /// Connect to device, e.g. attempt to connect and add device to list.
        /// </summary>
        /// <returns>Camera item status, e.g. if it is possible to connect to the device.</returns>
        public async Task<CameraItemStatus> ConnectAsync()
        {
            // A fresh source per run, so a cancellation from an earlier run does not affect this
            // one.
            this.connectCancellationTokenSource = new CancellationTokenSource();
            var ct = this.connectCancellationTokenSource.Token;

            this.isConnecting = true;
            // TryConnectAsync sets Working first, so the UI shows the connecting text while this
            // is awaited.
            this.Status = await this.TryConnectAsync(ct);
            // Cleared only after the await completes; if TryConnectAsync throws, the flag stays
            // set.
            this.isConnecting = false;

            return this.Status;
        }

        /// <summary>
        /// Cancel current connect-/adding-process and set a new password to be used.
        /// </summary>
        /// <param name="newPassword"> New password to use when connecting. </param>
        public void ResetPasswordAndCancelConnect(string newPassword)
        {
            // Cancels the running attempt, if there is one. The remote-access path then sees the
            // password change and calls ConnectAsync again.
            this.connectCancellationTokenSource?.Cancel();
            // Keeps the previous password so the cancel handler can tell a password change from a
            // plain cancel. Setting the same password twice makes both equal, and no restart
            // happens.
            this.oldPassword = this.password;
            this.password = newPassword;
        }

        /// <summary>
        /// Decision order: no info gives NotSupported, unsupported firmware gives InvalidFirmware
        /// with the info attached for the tooltip, then the item is added as a normal or internet
        /// camera.
        /// </summary>
        private CameraItemStatus HandleParameterAttempt(AddCameraInfo cameraInfo)
        {
            if (cameraInfo == null)
            {
                return this.CreateInvalidItem(CameraItemStatus.NotSupported);
            }

            if (SupportedFirmwareVersionChecker.IsSupported(cameraInfo.FirmwareVersion, cameraInfo.ProductType) == FirmwareVersionStatus.NotSupported)
            {
                return this.CreateInvalidItem(CameraItemStatus.InvalidFirmware, cameraInfo);
            }

            // Normal discovery adds one item per eligible video source, with no original-site
            // address.
            if (this.InternetCameraInfo == null)
            {
                return this.AddCameraItems(cameraInfo, string.Empty);
            }

            return this.AddInternetCameraItem(cameraInfo);
        }

        /// <summary>
        /// Adds only the video source named by InternetCameraInfo, instead of looping over all
        /// sources.
        /// </summary>
        private CameraItemStatus AddInternetCameraItem(AddCameraInfo addCameraInfo)
        {
            Log.Debug("Adding internet camera item. {0}.", addCameraInfo);

            var created = false;

            // Eligible when the device has several sources and is not a multiple-view device, or
            // when that index's view area is enabled. ElementAtOrDefault yields false for an index
            // beyond the list, so such an index is skipped.
            if ((addCameraInfo.VideoSourceCount > 1 && !addCameraInfo.IsMultipleViewDevice) || addCameraInfo.ViewAreaEnabledParameters.ElementAtOrDefault((int)this.InternetCameraInfo.VideoSourceIndex))
            {
                created = this.CreateCameraItem(
                    addCameraInfo,
                    this.InternetCameraInfo.VideoSourceIndex,
                    addCameraInfo.VideoSourceCount,
                    string.Empty);
            }

            // Skipped or rejected by the caller's delegate, both reported as AlreadyAvailable.
            if (!created)
            {
                return CameraItemStatus.AlreadyAvailable;
            }

            return CameraItemStatus.Ok;
        }

        /// <summary>
        /// Remote-access success path. It fetches camera info over the remote connection, then
        /// switches this item's address and port to the remote ones.
        /// </summary>
        private async Task<CameraItemStatus> AddCameraItemsAsync(LogInConnectionInfo loginConnectionInfo, CancellationToken ct)
        {
            // Uses the configured admin user name with the current password, not the suggested
            // credential list used by the local path.
            var accessPassword = new NetworkCredential(this.adminUserName.Value, this.password);
            // Turns the login result's external device info into a connection reachable from here.
            var remoteConnectionInfo = this.connectionInfoConverter.ConvertToRemote(loginConnectionInfo.SerialNumber, loginConnectionInfo.DeviceConnectionInfo.ExternalDeviceInfo);
            var addCameraInfo = await this.CreateCameraInfoAsync(remoteConnectionInfo, accessPassword, ct);

            // Must be read before Address is overwritten on the next lines; it is passed on as the
            // local address in the original site.
            var tmpAddress = this.Address; // Save the original address for internal connection and storing when available in original site

            // Update to remote connection info
            this.Address = remoteConnectionInfo.Address;
            // Overrides the port that CreateCameraInfoAsync just set from the remote security mode
            // info.
            this.Port = (uint)remoteConnectionInfo.Port;

            // Passes true for isManuallyAdded on every remote-access item, whatever the original
            // IsManuallyAdded value.
            return this.AddCameraItems(addCameraInfo, tmpAddress, true); // Use the remote info but keep connection info to the other, original site
        }

        /// <summary>
        /// Add camera item, e.g. add to search result list and update its status. A camera item can encapsulate several
        /// video areas and these video areas will be displayed as several one area devices.
        /// </summary>
        /// <param name="cameraInfo"> Connection information about the camera to be added. </param>
        /// <param name="localAddressInOriginalSite"> Local connection address for when the camera is a remote access one with another local connection in original site.  </param>
        /// <param name="isManuallyAdded">Is added manually by calling mDNS query from the site settings.</param>
        /// <returns> Success if camera item is added. </returns>
        private CameraItemStatus AddCameraItems(AddCameraInfo cameraInfo, string localAddressInOriginalSite, bool isManuallyAdded = false)
        {
            Log.Debug("Adding camera item. SerialNumber: {0}, Address: {1}, Address for saving in site settings: {2}", cameraInfo.SerialNumber, cameraInfo.ConnectionInfo.Address, localAddressInOriginalSite);

            var videoSourceCount = cameraInfo.VideoSourceCount;
            var anyCreated = false;

            // With InternetCameraInfo, exactly one item is created for its video source index,
            // without the eligibility test used in the loop.
            if (this.InternetCameraInfo != null)
            {
                anyCreated = this.CreateOneViewCameraItem(cameraInfo, localAddressInOriginalSite, isManuallyAdded, this.InternetCameraInfo.VideoSourceIndex, videoSourceCount);
            }
            else
            {
                // One item per video source. For example, a four-source device that is not
                // multiple-view gets items for indices 0 to 3.
                for (uint videoSourceIndex = 0; videoSourceIndex < videoSourceCount; videoSourceIndex++)
                {
                    // ElementAt throws if the enabled list is shorter than the index. When the
                    // left side is true it short-circuits, and the list is not read at all.
                    if ((cameraInfo.VideoSourceCount > 1 && !cameraInfo.IsMultipleViewDevice) || cameraInfo.ViewAreaEnabledParameters.ElementAt((int)videoSourceIndex))
                    {
                        // The OR keeps anyCreated true once any source was accepted, so partial
                        // success still returns Ok.
                        anyCreated |= this.CreateOneViewCameraItem(cameraInfo, localAddressInOriginalSite, isManuallyAdded, videoSourceIndex, videoSourceCount);
                    }
                }
            }

            // No source accepted by the caller's delegate, or none eligible, is reported as
            // AlreadyAvailable.
            if (!anyCreated)
            {
                return CameraItemStatus.AlreadyAvailable;
            }

            return CameraItemStatus.Ok;
        }

        private bool CreateOneViewCameraItem(AddCameraInfo cameraInfo, string localAddressInOriginalSite, bool isManuallyAdded, uint videoSourceIndex, int numberOfVideoSources)
        {
            return this.CreateCameraItem(
                cameraInfo,
                videoSourceIndex,
                numberOfVideoSources,
                localAddressInOriginalSite,
                isManuallyAdded);
        }

        /// <summary>
        /// The caller's delegate owns the list. Its boolean result becomes "created" for the
        /// callers above.
        /// </summary>
        private bool CreateCameraItem(AddCameraInfo cameraInfo, uint videoSourceIndex, int numberOfVideoSources, string localAddressInOriginalSite, bool isManuallyAdded = false)
        {
            var parameters = new CameraItemParameters(cameraInfo, videoSourceIndex, numberOfVideoSources, this.InternetCameraInfo, localAddressInOriginalSite, isManuallyAdded);
            return this.appendCameraItem.Invoke(parameters);
        }

        /// <summary>
        /// The password item carries the camera and invalid append delegates, so it can later
        /// append those items itself.
        /// </summary>
        private CameraItemStatus CreatePasswordItem(string serialNumber)
        {
            var parameters = new PasswordItemParameters(this.Address, this.Port, serialNumber, this.appendCameraItem, this.appendInvalidItem, this.InternetCameraInfo);

            // A false result from the caller's append delegate is reported as AlreadyAvailable;
            // otherwise the current Status is returned unchanged.
            if (!this.appendPasswordItem.Invoke(parameters))
            {
                return CameraItemStatus.AlreadyAvailable;
            }

            return this.Status;
        }

        /// <summary>
        /// cameraInfo is null on the NotSupported paths and set on the InvalidFirmware path.
        /// InvalidItemViewModel uses it to build its upgrade tooltip and webpage link.
        /// </summary>
        private CameraItemStatus CreateInvalidItem(CameraItemStatus status, AddCameraInfo cameraInfo = null)
        {
            var parameters = new InvalidItemParameters(this.Address, this.Port, cameraInfo, status, this.InternetCameraInfo);

            if (!this.appendInvalidItem.Invoke(parameters))
            {
                return CameraItemStatus.AlreadyAvailable;
            }

            return this.Status;
        }

        /// <summary>
        /// Fallback for items from another site when remote access returned Error. Without an
        /// external address it returns Error at once.
        /// </summary>
        private async Task<CameraItemStatus> AddExternalItemAsync(CancellationToken ct)
        {
            if (this.InternetCameraInfo?.ExternalAddress != null)
            {
                // Rewrites Address and Port for good, so the following local-style contact and any
                // items it appends use the external endpoint.
                this.Address = this.InternetCameraInfo.ExternalAddress;
                this.Port = this.InternetCameraInfo.ExternalPort;

                Log.Debug(@"Try contact camera with external address. External address: {0}, serial number: {1}", this.Address, this.SerialNumber);
                return await this.ContactCameraAsync(ct);
            }

            return CameraItemStatus.Error;
        }

        /// <summary>
        /// Tries login to the device through the remote-access service and maps the outcome to a
        /// status or a new item.
        /// </summary>
        private async Task<CameraItemStatus> AddRemoteAccessItemAsync(CancellationToken ct)
        {
            Log.Debug("Try contact camera with remote access. Serial number: {0}", this.SerialNumber);

            try
            {
                var device = new LogInDevice(this.SerialNumber, LogInApi.CameraParametersCgi);
                var devicePasswordState = await this.deviceLogInService.TryRemoteLogInAsync(device, this.password, ct);

                // A cancelled login caused by ResetPasswordAndCancelConnect, with a new password,
                // restarts the whole connect with a fresh token source.
                if (devicePasswordState is CancelledDeviceLogInResult && this.password != this.oldPassword)
                {
                    return await this.ConnectAsync();
                }

                // Only a connectable result is examined; any other result, or a login result with
                // no case below, falls through to Error.
                if (devicePasswordState is ConnectableDeviceLogInResult connectableDeviceLogInResult)
                {
                    switch (connectableDeviceLogInResult.LogInResult)
                    {
                        case LogInResultForDevice.InvalidCredentials:
                            return this.CreatePasswordItem(this.SerialNumber);

                        case LogInResultForDevice.Ok:
                            return await this.AddCameraItemsAsync(connectableDeviceLogInResult.LoginConnectionInfo, ct);
                    }
                }

                // Error here makes TryConnectAsync try the external address next.
                return CameraItemStatus.Error;
            }
            catch (WrongDeviceException exception)
            {
                Log.Warn("Error when adding remote access item: {0}", exception);
                return CameraItemStatus.Error;
            }
            catch (UnknownDeviceException exception)
            {
                // An unknown device is still offered as a password item, not treated as an error.
                Log.Info("Error when adding remote access item: {0}", exception);
                return this.CreatePasswordItem(this.SerialNumber);
            }
            catch (OperationCanceledException)
            {
                // Cancellation surfacing as an exception follows the same rule as above: restart
                // only if the password changed, otherwise Error, which leads to the external
                // fallback.
                return this.password != this.oldPassword ? await this.ConnectAsync() : CameraItemStatus.Error;
            }
            catch (VapixException)
            {
                return CameraItemStatus.Error;
            }
        }

        /// <summary>
        /// Sets Working before any await, which notifies the UI through the Status setter.
        /// </summary>
        private async Task<CameraItemStatus> TryConnectAsync(CancellationToken ct)
        {
            this.Status = CameraItemStatus.Working;

            // Items not from another site use only the local contact path.
            if (!this.IsAddedFromOtherSite)
            {
                return await this.ContactCameraAsync(ct);
            }

            // Any result other than Error, including AlreadyAvailable or a password-item status,
            // is final and skips the external fallback.
            var status = await this.AddRemoteAccessItemAsync(ct);
            if (status != CameraItemStatus.Error)
            {
                return status;
            }

            return await this.AddExternalItemAsync(ct);
        }

        /// <summary>
        /// Queries camera info at the remote address using the fixed remote security mode.
        /// </summary>
        private async Task<AddCameraInfo> CreateCameraInfoAsync(ConnectionInfo remoteDeviceConnectionInfo, NetworkCredential credential, CancellationToken ct)
        {
            var securityModeInfo = this.securityModeService.GetRemoteCameraSecurityModeInfo();
            var addCameraInfo = await this.parameterService.GetCameraInfoAsync(remoteDeviceConnectionInfo.Address, securityModeInfo, credential, ct);
            // Set after the query; AddCameraItemsAsync then replaces it with the remote
            // connection's port.
            this.Port = securityModeInfo.Port;

            return new AddCameraInfo(addCameraInfo, true);
        }
    }
}
