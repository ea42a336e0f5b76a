/*
 * Backs one password-protected camera entry in the add-cameras list and turns a typed password
 * into camera list items. Validation runs in a fixed order: mark the entry Working, build
 * candidate credentials from the password, read the camera's security mode, find working admin
 * credentials, fetch camera info, then hand results to the owner through the append delegates. One
 * camera item is appended per eligible video source; otherwise a single invalid item records the
 * reason. Status is the shared state: its setter refreshes every bound property, so StatusMessage
 * and TitleText follow it. Invalid-credential and VAPIX failures become a status, and other
 * exceptions leave ValidateCredentialsAsync uncaught.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Autofac;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Cameras.AddCameras.Private;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Credentials;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Properties;
using CameraCompanion.SecurityMode;
using CameraCompanion.Timing;
using Axis.UI.Utility;
using Axis.Vapix;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Selection is not supported here: IsSelected always reads false and ignores writes, and the
    /// IsSelectedChanged accessors discard handlers.
    /// </summary>
    internal class PasswordItemViewModel : ViewModelBase, IPasswordItemViewModel
    {
        private const char PortSeparator = ':';
        /// <summary>
        /// The owner returns true when it adds the item; HandleParameterAttempt treats all-false
        /// results as the camera already being listed.
        /// </summary>
        private readonly Func<CameraItemViewModelParameters, bool> appendCameraItem;
        private readonly Func<InvalidItemViewModelParameters, bool> appendInvalidItem;
        private readonly ICredentialsVerifier credentialsVerifier;
        private readonly IWpfKeyboard wpfKeyboard;
        private readonly IParameterService parameterService;
        private readonly ICredentialsProposer credentialsProposer;
        private readonly ISecurityModeService securityModeService;

        /// <summary>
        /// Only parameters is null-checked. Password starts empty, so the validate command stays
        /// disabled until something is typed.
        /// </summary>
        public PasswordItemViewModel(PasswordItemViewModelParameters parameters, IWpfKeyboard wpfKeyboard, ICredentialsVerifier credentialsVerifier, IParameterService parameterService, ICredentialsProposer credentialsProposer, ISecurityModeService securityModeService)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            ValidateCredentialsCommand = new RelayCommandAsync(ValidateCredentialsAsync, CanValidateCredentials);
            CancelCommand = new RelayCommand(Cancel);
            appendCameraItem = parameters.AppendCameraItem;
            appendInvalidItem = parameters.AppendInvalidItem;
            Address = parameters.Address;
            Port = parameters.Port;
            SerialNumber = parameters.SerialNumber;
            Password = string.Empty;
            InternetCameraInfo = parameters.InternetCameraInfo;
            this.wpfKeyboard = wpfKeyboard;
            this.credentialsVerifier = credentialsVerifier;
            this.parameterService = parameterService;
            this.credentialsProposer = credentialsProposer;
            this.securityModeService = securityModeService;
        }

        /// <summary>
        /// Subscribing has no effect and no handler is ever raised.
        /// </summary>
        public event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged
        {
            add { }  // do nothing cause we don't support this.
            remove { }
        }

        public InternetCameraInfo InternetCameraInfo { get; }
        /// <summary>
        /// True for entries that come from an internet camera site.
        /// </summary>
        public bool IsHidingInput => InternetCameraInfo != null;
        public string StatusMessage
        {
            get
            {
                switch (Status)
                {
                    case CameraItemStatus.Ok:
                        return string.Empty;
                    case CameraItemStatus.Working:
                        return string.Format(CultureInfo.CurrentCulture, Resources.AddCamera_Connecting);
                    case CameraItemStatus.Error:
                        return string.Format(CultureInfo.CurrentCulture, Resources.AddCamera_UnableToConnect, AddressAndNonDefaultPort);
                    case CameraItemStatus.InvalidCredentials:
                        return InternetCameraInfo == null 
                            ? Resources.AddCamera_IncorrectPassword.FormatUI(AddressAndNonDefaultPort) 
                            : Resources.PasswordItemViewModel_WrongSitePassword.FormatUI(InternetCameraInfo.CameraName);
                    case CameraItemStatus.AlreadyAvailable:
                        return string.Format(CultureInfo.CurrentCulture, Resources.AddCamera_AlreadyListed, AddressAndNonDefaultPort);
                    default:
                        return string.Empty;
                }
            }
        }
        public string ToolTip
        {
            get
            {
                // A whitespace-only serial number counts as missing and yields an empty tooltip.
                if (!string.IsNullOrWhiteSpace(SerialNumber))
                {
                    return Resources.AddCamera_PasswordItemToolTip.FormatUI(SerialNumber);
                }

                // We show a tooltip for the password input, but we don't want to show information unless we have valid data.
                return string.Empty;
            }
        }

        public string Password
        {
            get { return Get<string>(); }
            set { Set(value); }
        }
        public CameraItemStatus Status
        {
            get
            {
                return Get<CameraItemStatus>();
            }
            set
            {
                Set(value);

                // Raising change notification for all properties keeps StatusMessage, TitleText
                // and other values derived from Status current.
                NotifyAllPropertiesChanged();
            }
        }
        public RelayCommandAsync ValidateCredentialsCommand { get; }
        public ICommand CancelCommand { get; }
        public string TitleText
        {
            get
            {
                return InternetCameraInfo == null
                    ? Resources.AddCamera_PasswordProtectedCamera.FormatUI(AddressAndNonDefaultPort)
                    : Resources.PasswordItemViewModel_WrongSitePassword.FormatUI(InternetCameraInfo.CameraName);
            }
        }
        public string Address { get; }
        public int Port { get; }
        public Visibility FilterVisibility
        {
            get { return Get<Visibility>(); }
            set { Set(value); }
        }
        public string SerialNumber { get; }
        public bool IsSelected
        {
            get { return false; }
            set { }
        }
        /// <summary>
        /// Ports 80 and 443 are omitted from display. Example: port 443 gives "host", port 8080
        /// gives "host:8080".
        /// </summary>
        private string AddressAndNonDefaultPort => Port != 80 && Port != 443 ? Address + PortSeparator + Port : Address;

        /// <summary>
        /// Filtering matches on the address or the serial number.
        /// </summary>
        public object[] GetFilterableObjects()
        {
            return new object[]
            {
                Address, SerialNumber
            };
        }

        /// <summary>
        /// Calls validation directly, so CanValidateCredentials is not consulted and an empty
        /// password still triggers a full attempt.
        /// </summary>
        public async Task RefreshSuggestedCredentialsAsync(string password)
        {
            Password = password;
            await ValidateCredentialsAsync();
        }
        
        private async Task ValidateCredentialsAsync()
        {
            // Set first so the entry shows the connecting message during the awaited calls below.
            Status = CameraItemStatus.Working;

            wpfKeyboard.ClearFocus();

            // Default credentials are excluded, so only candidates built from the typed password
            // are tried.
            var suggestedCredentials = credentialsProposer.CreateSuggestedCredentials(Password, canIncludeDefaultCredentials: false);

            try
            {
                // The security mode is fetched first because both the verifier and the parameter
                // service need it. No cancellation token is passed, so once started the calls run
                // to completion.
                var securityModeInfo = await securityModeService.GetSecurityModeInfoAsync(Address, Port, CancellationToken.None);
                var networkCredentials = await credentialsVerifier.GetCorrectAdminCredentialsAsync(Address, securityModeInfo, suggestedCredentials, CancellationToken.None);
                
                await GetCredentialsAttemptAsync(networkCredentials, securityModeInfo);
            }
            catch (InvalidCredentialsException e)
            {
                Log.Warn("Invalid password on camera {0}:{1}, {2}", Address, Port, e);
                Status = CameraItemStatus.InvalidCredentials;
            }
            catch (VapixException e)
            {
                Log.Warn("Unable to add camera {0}:{1}, {2}", Address, Port, e);
                Status = CameraItemStatus.Error;
            }
        }

        private async Task GetCredentialsAttemptAsync(NetworkCredential networkCredentials, SecurityModeInfo securityModeInfo)
        {
            var addCameraInfo = await parameterService.GetCameraInfoAsync(Address, securityModeInfo, networkCredentials, CancellationToken.None);
            HandleParameterAttempt(addCameraInfo);
        }

        private void HandleParameterAttempt(AddCameraInfo addCameraInfo)
        {
            // A null result is recorded as NotSupported. When the invalid item is added
            // successfully, Status is not changed on this path.
            if (addCameraInfo == null)
            {
                CreateInvalidItem(CameraItemStatus.NotSupported);
                return;
            }

            // Unsupported firmware and missing local storage each stop processing with their own
            // invalid item, checked in this order.
            if (SupportedFirmwareVersionChecker.IsSupported(addCameraInfo.FirmwareVersion, addCameraInfo.ProductType) == FirmwareVersionStatus.NotSupported)
            {
                CreateInvalidItem(CameraItemStatus.InvalidFirmware, addCameraInfo);
                return;
            }

            if (!addCameraInfo.HasLocalStorage)
            {
                CreateInvalidItem(CameraItemStatus.NoLocalStorage, addCameraInfo);
                return;
            }

            var numberOfVideoSources = (int) addCameraInfo.VideoSourceCount;
            var returnValue = false;
            // Create a CameraItem for each watchable video source enabled per camera
            for (uint videoSourceIndex = 0; videoSourceIndex < numberOfVideoSources; videoSourceIndex++)
            {
                // For single-source or multi-view devices, sources whose view area is disabled are
                // skipped; ElementAt requires ViewAreaEnabledParameters to hold an entry for each
                // index. A device with several sources that is not multi-view gets an item for
                // every source. Example: one source with view area [false] appends nothing and
                // ends as AlreadyAvailable.
                if ((addCameraInfo.VideoSourceCount <= 1 || addCameraInfo.IsMultipleViewDevice) && !addCameraInfo.ViewAreaEnabledParameters.ElementAt((int) videoSourceIndex))
                    continue;

                var success = CreateCameraItem(addCameraInfo, videoSourceIndex, numberOfVideoSources);
                // Any single successful append makes the result Ok. Example: sources 0 and 1
                // returning false and true give Ok.
                returnValue = returnValue || success;
            }

            Status = returnValue ? CameraItemStatus.Ok : CameraItemStatus.AlreadyAvailable;
        }

        private bool CreateCameraItem(AddCameraInfo addCameraInfo, uint videoSourceIndex, int numberOfVideoSources)
        {
            var cameraItemViewModelParameters = new CameraItemViewModelParameters(addCameraInfo, videoSourceIndex, numberOfVideoSources, InternetCameraInfo);
            return appendCameraItem(cameraItemViewModelParameters);
        }

        /// <summary>
        /// addCameraInfo is null only when the camera info could not be read at all.
        /// </summary>
        private void CreateInvalidItem(CameraItemStatus status, AddCameraInfo addCameraInfo = null)
        {
            var invalidItemViewModelParameters = new InvalidItemViewModelParameters(Address, Port, addCameraInfo, status, InternetCameraInfo);
            var success = appendInvalidItem(invalidItemViewModelParameters);
            if (!success)
            {
                // A rejected append means the owner already lists this camera.
                Status = CameraItemStatus.AlreadyAvailable;
            }
        }

        private bool CanValidateCredentials()
        {
            // Whitespace-only address or password keeps the command disabled.
            return !string.IsNullOrWhiteSpace(Address) && !string.IsNullOrWhiteSpace(Password);
        }

        private void Cancel()
        {
            // Clears the password and status but does not stop a validation already in progress,
            // which may later overwrite Status.
            wpfKeyboard.ClearFocus();
            Password = string.Empty;
            Status = CameraItemStatus.Ok;
        }
    }
}
