/*
 * Stands in the add-cameras list for a camera that needs a password before it can be added.
 * ValidateCredentialsCommand, or RefreshSuggestedCredentialsAsync with a supplied password, runs
 * ValidateCredentialsAsync. That method builds candidate credentials and reads the security mode.
 * The verifier then picks working admin credentials, and the parameter service reads the camera's
 * info. HandleParameterAttempt turns that info into one camera item per included video source, or
 * into an invalid item, through the two append callbacks from the parameters. Each Status change
 * refreshes all bound properties, so StatusMessage and TitleText follow it.
 */
namespace CameraCompanion.Cameras.AddCameras.Items
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using AddCameras.OtherSites;
    using SecurityMode;
    using Devices.Credentials;
    using Devices.DeviceConnection;
    using Properties;
    using Axis.Vapix;

    internal class PasswordItemViewModel : ViewModelBase, IPasswordItemViewModel
    {
        private const char PortSeparator = ':';

        /// <summary>
        /// Callbacks owned by the list. A false return means the item was not appended, and this
        /// class reports that as AlreadyAvailable.
        /// </summary>
        private readonly Func<CameraItemParameters, bool> appendCameraItem;
        private readonly Func<InvalidItemParameters, bool> appendInvalidItem;
        private readonly ICredentialsVerifier credentialsVerifier;
        private readonly IWpfKeyboard wpfKeyboard;
        private readonly IParameterService parameterService;
        private readonly ICredentialsProposer credentialsProposer;
        private readonly ISecurityModeService securityModeService;

        public PasswordItemViewModel(PasswordItemParameters parameters, IWpfKeyboard wpfKeyboard,
            ICredentialsVerifier credentialsVerifier, IParameterService parameterService,
            ICredentialsProposer credentialsProposer, ISecurityModeService securityModeService)
        {
            Parameter.RequiresNotNull(parameters);

            // The command can run only while both Address and Password are non-blank.
            ValidateCredentialsCommand = new RelayCommandAsync(ValidateCredentialsAsync, CanValidateCredentials);

            CancelCommand = new RelayCommand(Cancel);

            appendCameraItem = parameters.AppendCameraItem;
            appendInvalidItem = parameters.AppendInvalidItem;
            Address = parameters.Address;
            Port = parameters.Port;
            SerialNumber = parameters.SerialNumber;
            // Starts empty, so CanValidateCredentials is false until the user types a password.
            Password = string.Empty;
            InternetCameraInfo = parameters.InternetCameraInfo;
            IsManuallyAdded = parameters.IsManuallyAdded;
            this.wpfKeyboard = wpfKeyboard;
            this.credentialsVerifier = credentialsVerifier;
            this.parameterService = parameterService;
            this.credentialsProposer = credentialsProposer;
            this.securityModeService = securityModeService;
        }

        /// <summary>
        /// The accessors discard every handler, so subscribing has no effect and the event is never
        /// raised.
        /// </summary>
        public event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged
        {
            add { }
            remove { }
        }

        public InternetCameraInfo InternetCameraInfo { get; }

        /// <summary>
        /// True only for items that carry InternetCameraInfo.
        /// </summary>
        public bool IsHidingInput => InternetCameraInfo != null;

        public string StatusMessage
        {
            get
            {
                // Any status not listed here, such as NotSupported or InvalidFirmware, falls
                // through to the empty string below.
                switch (Status)
                {
                    case CameraItemStatus.Ok:
                        return string.Empty;
                    case CameraItemStatus.Working:
                        return string.Format(CultureInfo.CurrentCulture, Resources.AddCamera_Connecting);
                    case CameraItemStatus.Error:
                        return string.Format(CultureInfo.CurrentCulture, Resources.AddCamera_UnableToConnect, AddressAndNonDefaultPort);
                    case CameraItemStatus.InvalidCredentials:
                        // For a camera from another site, the message names that camera instead of
                        // showing the address.
                        return InternetCameraInfo == null
                            ? Resources.AddCamera_IncorrectPassword.FormatUI(AddressAndNonDefaultPort)
                            : Resources.PasswordItemViewModel_WrongSitePassword.FormatUI(
                                InternetCameraInfo.CameraName);
                    case CameraItemStatus.AlreadyAvailable:
                        return string.Format(CultureInfo.CurrentCulture, Resources.AddCamera_AlreadyListed, AddressAndNonDefaultPort);
                }

                return string.Empty;
            }
        }

        public string ToolTip
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(SerialNumber))
                {
                    return Resources.AddCamera_PasswordItemToolTip.FormatUI(SerialNumber);
                }

                return string.Empty;
            }
        }

        public string Password
        {
            get => Get<string>();
            set => Set(value);
        }

        public CameraItemStatus Status
        {
            get => Get<CameraItemStatus>();
            set
            {
                // StatusMessage and TitleText are computed from Status, so every property is
                // re-notified rather than Status alone.
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public RelayCommandAsync ValidateCredentialsCommand { get; }

        public ICommand CancelCommand { get; }

        public string TitleText => InternetCameraInfo == null
            ? Resources.AddCamera_PasswordProtectedCamera.FormatUI(AddressAndNonDefaultPort)
            : Resources.PasswordItemViewModel_WrongSitePassword.FormatUI(
                InternetCameraInfo.CameraName);

        public string Address { get; }

        public uint Port { get; }

        public Visibility FilterVisibility
        {
            get => Get<Visibility>();
            set => Set(value);
        }

        public string SerialNumber { get; }

        public bool IsManuallyAdded { get; }

        public bool IsSelected
        {
            // Selection is not supported: the item always reports false and ignores assignments.
            get => false;
            set { }
        }

        private string AddressAndNonDefaultPort
        {
            get
            {
                if (Port != 80 && Port != 443)
                {
                    return Address + PortSeparator + Port;
                }

                return Address;
            }
        }

        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0} - {1}{2}{3}",
                SerialNumber,
                Address,
                PortSeparator,
                Port);
        }

        public object[] GetFilterableObjects()
        {
            return new object[] { Address, SerialNumber };
        }

        /// <summary>
        /// Validation runs directly here without the command's CanValidateCredentials check, so a
        /// blank password is still attempted.
        /// </summary>
        public async Task RefreshSuggestedCredentialsAsync(string password)
        {
            Password = password;

            await ValidateCredentialsAsync();
        }

        private async Task ValidateCredentialsAsync()
        {
            // Working is set first so the UI shows the connecting message during the awaits below.
            // ClearFocus then takes keyboard focus off the input.
            Status = CameraItemStatus.Working;
            wpfKeyboard.ClearFocus();
            // The candidate credentials are built from the typed password.
            var credentialsList = credentialsProposer.CreateSuggestedCredentials(Password, false);

            try
            {
                // The security mode is read first because both the verifier and the parameter
                // service need it.
                var securityModeInfo = await securityModeService.GetSecurityModeInfoAsync(Address, Port, 443, CancellationToken.None);
                var networkCredentials = await credentialsVerifier.GetCorrectAdminCredentialsAsync(Address, securityModeInfo, credentialsList, CancellationToken.None);

                await GetCredentialsAttemptAsync(networkCredentials, securityModeInfo);
            }
            catch (InvalidCredentialsException ex)
            {
                Log.Warn("Invalid password on camera {0}:{1}, {2}", Address, Port, ex);
                Status = CameraItemStatus.InvalidCredentials;
            }
            catch (VapixException ex)
            {
                Log.Warn("Unable to add camera {0}:{1}, {2}", Address, Port, ex);
                Status = CameraItemStatus.Error;
            }
        }

        private async Task GetCredentialsAttemptAsync(NetworkCredential networkCredentials, SecurityModeInfo securityModeInfo)
        {
            HandleParameterAttempt(await parameterService.GetCameraInfoAsync(Address, securityModeInfo, networkCredentials, CancellationToken.None));
        }

        private void HandleParameterAttempt(AddCameraInfo addCameraInfo)
        {
            // Null camera info produces a NotSupported invalid item. In that path, and the
            // firmware path below, Status changes only if appending fails.
            if (addCameraInfo == null)
            {
                CreateInvalidItem(CameraItemStatus.NotSupported);
                return;
            }

            if (SupportedFirmwareVersionChecker.IsSupported(
                    addCameraInfo.FirmwareVersion,
                    addCameraInfo.ProductType) == FirmwareVersionStatus.NotSupported)
            {
                CreateInvalidItem(CameraItemStatus.InvalidFirmware, addCameraInfo);
                return;
            }

            int numberOfVideoSources = addCameraInfo.VideoSourceCount;
            var atLeastOneValid = false;
            for (uint videoSourceIndex = 0; videoSourceIndex < numberOfVideoSources; videoSourceIndex++)
            {
                // A source is included for every index when the device has more than one source
                // and is not a multiple-view device. Otherwise it is included only if its
                // view-area flag is set. For example, a multiple-view device with 3 sources and
                // flags true,false,true adds indices 0 and 2. ElementAt needs at least
                // VideoSourceCount flags when this branch is reached.
                if ((addCameraInfo.VideoSourceCount > 1 && !addCameraInfo.IsMultipleViewDevice)
                    || addCameraInfo.ViewAreaEnabledParameters.ElementAt((int)videoSourceIndex))
                {
                    var valid = CreateCameraItem(addCameraInfo, videoSourceIndex, numberOfVideoSources);
                    // Once true, this stays true, but every qualifying source is still appended.
                    if (!atLeastOneValid)
                    {
                        atLeastOneValid = valid;
                    }
                }
            }

            // Ok if any item was appended. AlreadyAvailable if none was, which includes the case
            // where no source qualified or the count is 0.
            Status = atLeastOneValid ? CameraItemStatus.Ok : CameraItemStatus.AlreadyAvailable;
        }

        private bool CreateCameraItem(AddCameraInfo addCameraInfo, uint videoSourceIndex, int numberOfVideoSources)
        {
            // Passing this item's InternetCameraInfo lets a camera from another site keep its
            // site-based name.
            var parameters = new CameraItemParameters(
                addCameraInfo,
                videoSourceIndex,
                numberOfVideoSources,
                InternetCameraInfo,
                string.Empty);

            return appendCameraItem.Invoke(parameters);
        }

        private void CreateInvalidItem(CameraItemStatus status, AddCameraInfo addCameraInfo = null)
        {
            var invalidCameraItemParameter = new InvalidItemParameters(Address, Port, addCameraInfo, status, InternetCameraInfo);
            // Only a failed append changes Status. On success, Status keeps whatever value it had,
            // for example Working.
            if (!appendInvalidItem.Invoke(invalidCameraItemParameter))
            {
                Status = CameraItemStatus.AlreadyAvailable;
            }
        }

        private bool CanValidateCredentials()
        {
            return !string.IsNullOrWhiteSpace(Address)
                   && !string.IsNullOrWhiteSpace(Password);
        }

        private void Cancel()
        {
            wpfKeyboard.ClearFocus();
            Password = string.Empty;
            // Ok maps to an empty StatusMessage, which clears any earlier error text.
            Status = CameraItemStatus.Ok;
        }
    }
}
