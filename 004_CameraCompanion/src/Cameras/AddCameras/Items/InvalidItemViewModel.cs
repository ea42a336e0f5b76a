using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Devices.Webpage;
using CameraCompanion.Properties;

namespace CameraCompanion.Cameras.AddCameras.Items
{
    /// <summary>
    /// Verify devices that are invalid due to suspected invalid credentials which need to be set, or a not supported
    /// firmware.
    /// </summary>
    internal class InvalidItemViewModel : ViewModelBase, IInvalidItemViewModel
    {
        private const char PortSeparator = ':';

        private readonly CameraItemStatus status;
        private readonly AddCameraInfo addCameraInfo;

        /// <summary>
        /// Instantiate a new instance of the <see cref="InvalidItemViewModel"/> class.
        /// </summary>
        /// <param name="parameters">The parameters for the InvalidItem property. </param>
        /// <param name="deviceSettingsWebpageOpener">Service that open webpages for device settings. </param>
        public InvalidItemViewModel(InvalidItemParameters parameters, IDeviceSettingsWebpageOpener deviceSettingsWebpageOpener)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            this.Address = parameters.Address;
            this.Port = parameters.Port;
            this.status = parameters.Status;
            this.addCameraInfo = parameters.CameraInfo;
            this.InternetCameraInfo = parameters.InternetCameraInfo;
            this.IsManuallyAdded = parameters.IsManuallyAdded;

            // The command is built once, but the connection info is chosen when it runs. Without
            // camera info, a plain HTTP connection is built from the stored address and port, with
            // 443 as the HTTPS port.
            this.DisplayCameraPageCommand = new RelayCommandAsync(
                () => deviceSettingsWebpageOpener.OpenAppropriatePageForOldWebAsync(
                    this.addCameraInfo == null ?
                    new Devices.DeviceConnection.ConnectionInfo(this.Address, new SecurityMode.SecurityModeInfo(this.Port, HttpsCameraOn443.Port, SecurityMode.SecurityModePolicies.Http)) :
                    this.addCameraInfo.ConnectionInfo));
        }

        /// <inheritdoc/>
        public event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged
        {
            add { }
            remove { }
        }

        /// <inheritdoc/>
        public InternetCameraInfo InternetCameraInfo { get; }

        /// <summary>
        /// Gets the command to display the camera settings webpage.
        /// </summary>
        public ICommand DisplayCameraPageCommand { get; }

        /// <summary>
        /// Gets the status for the item as CameraItemStatus enum. Currently only OK.
        /// </summary>
        public static CameraItemStatus Status => CameraItemStatus.Ok;

        /// <summary>
        /// Gets the notification message for prompting a user of issues with a device that cannot be added.
        /// </summary>
        public string ToolTipText
        {
            get
            {
                // Only NotSupported and InvalidFirmware are valid here. Any other status makes the
                // getter throw.
                switch (this.status)
                {
                    case CameraItemStatus.NotSupported: return Resources.InvalidItem_UnsupportedToolTip;
                    case CameraItemStatus.InvalidFirmware: return this.GetUpgradeableToolTip();
                }

                // The message names the status that reached this item.
                throw new InvalidOperationException("The status type is not valid: " + this.status);
            }
        }

        /// <summary>
        /// Gets the notification message for prompting a user of the title text for a device that cannot be added.
        /// </summary>
        public string TitleText
        {
            get
            {
                // This must cover the same statuses as ToolTipText; other values throw.
                switch (this.status)
                {
                    case CameraItemStatus.NotSupported:
                        return string.Format(CultureInfo.CurrentCulture, Resources.AddCamera_UnSupportedDevice);
                    case CameraItemStatus.InvalidFirmware:
                        return string.Format(CultureInfo.CurrentCulture, Resources.AddCamera_InvalidFirmware);
                }

                throw new InvalidOperationException("The status type is not allowed for an invalid item: " + this.status);
            }
        }

        /// <inheritdoc/>
        public string Address { get; }

        /// <inheritdoc/>
        public uint Port { get; }

        /// <inheritdoc/>
        public Visibility FilterVisibility { get => Get<Visibility>(); set => Set(value); }

        /// <inheritdoc/>
        public string SerialNumber => "Invalid";

        /// <inheritdoc/>
        public bool IsManuallyAdded { get; }

        /// <inheritdoc/>
        public bool IsSelected { get => false; set { } }

        /// <inheritdoc/>
        public string AddressAndNonDefaultPort => (this.Port != HttpCameraOn80.Port && this.Port != HttpsCameraOn443.Port) ? this.Address + PortSeparator + this.Port : this.Address;

        /// <inheritdoc/>
        public object[] GetFilterableObjects()
        {
            return new object[]
            {
                this.Address
            };
        }

        /// <summary>
        /// Get a tool tip-text for upgradeable devices.
        /// </summary>
        /// <returns>A string for upgradeable devices.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "The string is localized with strings puzzled together.")]
        private string GetUpgradeableToolTip()
        {
            // InvalidFirmware entries are always created with camera info, so this branch is a
            // guard.
            if (this.addCameraInfo == null)
            {
                // Will not occur, since only entered if addCameraInfo not null.
                return Resources.InvalidItem_UpgradeToolTip;
            }

            // Regex.Unescape turns escape sequences in the resource text, such as line breaks,
            // into real characters after formatting.
            return Regex.Unescape(string.Format(CultureInfo.CurrentCulture, Resources.InvalidItem_ExtendedUpgradeToolTip, this.AddressAndNonDefaultPort, this.addCameraInfo.SerialNumber, this.addCameraInfo.ModelName, this.addCameraInfo.FirmwareVersion));
        }
    }
}
