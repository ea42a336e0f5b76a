/*
 * Shows, in the add-camera list, a camera that cannot be added: one that is unsupported, has
 * firmware that is too old, or has no local storage. The constructor reads everything from an
 * InvalidItemViewModelParameters object. It also builds a command that opens the camera's web page
 * over HTTP or HTTPS, depending on the port. The title and tooltip are chosen by that status. The
 * item can never be selected, and list filtering matches only on its address.
 */
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Webpage;
using CameraCompanion.Properties;
using CameraCompanion.SecurityMode;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Cameras.AddCameras
{
  internal class InvalidItemViewModel : ViewModelBase, IInvalidItemViewModel, IItemViewModel, IFilterable, ISelectable, IViewModelBase
  {
    private const char PortSeparator = ':';
    private readonly CameraItemStatus status;
    private readonly AddCameraInfo addCameraInfo;

    public InvalidItemViewModel(
      InvalidItemViewModelParameters parameters,
      IDeviceSettingsWebpageOpener deviceSettingsWebpageOpener,
      ISecurityModeService securityModeService)
    {
      Parameter.RequiresNotNull(parameters);
      this.Address = parameters.Address;
      this.Port = parameters.Port;
      this.status = parameters.Status;
      this.addCameraInfo = parameters.CameraInfo;
      this.InternetCameraInfo = parameters.InternetCameraInfo;
      // Port 443 allows only HTTPS; any other port, such as 80 or 8080, allows only HTTP.
      SecurityModePolicies allowedPolicy = this.Port == 443 ? SecurityModePolicies.HttpsOnly : SecurityModePolicies.HttpOnly;
      SecurityModeInfo securityModeInfo = securityModeService.CreateSecurityModeInfo(this.Port, new SecurityModePolicies?(allowedPolicy));
      ConnectionInfo cameraConnectionInfo = new ConnectionInfo(this.Address, securityModeInfo);
      // The lambda captures the connection info built once here, so the command always opens the
      // address and port given at construction.
      this.DisplayCameraPageCommand = (ICommand) new RelayCommandAsync((Func<System.Threading.Tasks.Task>) (() => deviceSettingsWebpageOpener.OpenAppropriatePageForOldWebAsync(cameraConnectionInfo)));
    }

    /// <summary>
    /// Selection never changes, so handlers are discarded and this event is never raised.
    /// </summary>
    public event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged
    {
      add
      {
      }
      remove
      {
      }
    }

    public InternetCameraInfo InternetCameraInfo { get; }

    public ICommand DisplayCameraPageCommand { get; }

    public static CameraItemStatus Status
    {
      get => CameraItemStatus.Ok;
    }

    public string ToolTipText
    {
      get
      {
        // The parameters class accepts only these three statuses, so the default branch throws
        // only if that check is bypassed.
        switch (this.status)
        {
          case CameraItemStatus.NotSupported:
            return Resources.InvalidItem_UnsupportedToolTip;
          case CameraItemStatus.InvalidFirmware:
          case CameraItemStatus.NoLocalStorage:
            // Invalid firmware and missing local storage share one tooltip, which can name the
            // camera's details.
            return this.GetUpgradeableToolTip();
          default:
            throw new InvalidOperationException("The status type is not valid: " + (object) this.status);
        }
      }
    }

    public string TitleText
    {
      get
      {
        switch (this.status)
        {
          case CameraItemStatus.NotSupported:
            return string.Format((IFormatProvider) CultureInfo.CurrentCulture, Resources.AddCamera_UnSupportedDevice);
          case CameraItemStatus.InvalidFirmware:
          case CameraItemStatus.NoLocalStorage:
            return string.Format((IFormatProvider) CultureInfo.CurrentCulture, Resources.AddCamera_InvalidFirmware);
          default:
            throw new InvalidOperationException("The status type is not allowed for an invalid item: " + (object) this.status);
        }
      }
    }

    public string Address { get; }

    public int Port { get; }

    /// <summary>
    /// Stored through the base class's Get/Set, keyed by the property name.
    /// </summary>
    public Visibility FilterVisibility
    {
      get => this.Get<Visibility>(nameof (FilterVisibility));
      set => this.Set<Visibility>(value, nameof (FilterVisibility));
    }

    public string SerialNumber
    {
      get => "Invalid";
    }

    public bool IsSelected
    {
      // Always false; the setter ignores any value, so the item stays unselected.
      get => false;
      set
      {
      }
    }

    public string AddressAndNonDefaultPort
    {
      get
      {
        // Ports 80 and 443 are left out of the text: "camera-a" on 443 shows "camera-a", while on
        // 8080 it shows "camera-a:8080".
        if (this.Port == 80 || this.Port == 443)
        {
          return this.Address;
        }
        return this.Address + InvalidItemViewModel.PortSeparator.ToString() + (object) this.Port;
      }
    }

    public object[] GetFilterableObjects() => new object[1]{ (object) this.Address };

    private string GetUpgradeableToolTip()
    {
      // With no camera info, only the short generic upgrade tooltip can be shown.
      if (this.addCameraInfo == null)
      {
        return Resources.InvalidItem_UpgradeToolTip;
      }
      // Fills the resource with the address text, serial number, model and firmware version, then
      // Regex.Unescape turns escape sequences in the result, such as \n, into real characters.
      return Regex.Unescape(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Resources.InvalidItem_ExtendedUpgradeToolTip, (object) this.AddressAndNonDefaultPort, (object) this.addCameraInfo.SerialNumber, (object) this.addCameraInfo.ModelName, (object) this.addCameraInfo.FirmwareVersion));
    }
  }
}
