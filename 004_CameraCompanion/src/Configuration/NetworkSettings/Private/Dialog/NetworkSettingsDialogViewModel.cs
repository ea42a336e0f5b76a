/*
 * Backs the network settings dialog. It copies a parameter object's values into bindable
 * properties and lets the user choose DHCP or edit static addressing. When OK is pressed, it
 * checks the result only if DHCP is off and the entered static address differs from the device's
 * current address. In that case it asks the address availability service; an Unavailable answer
 * shows a warning box and keeps the dialog open. The current address is captured once at
 * construction and is the fixed baseline for that comparison.
 */
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using Common.Help;
using CameraCompanion.Properties;
using Common.NetUtilities.AddressAvailability;
using System.Threading.Tasks;
using System.Windows;

namespace CameraCompanion.Configuration.NetworkSettings.Private.Dialog
{
    internal class NetworkSettingsDialogViewModel : HelpEnabledDialogViewModelBase, INetworkSettingsDialogViewModel
    {
        private readonly IAddressAvailabilityService addressAvailabilityService;
        private readonly IViewService viewService;
        private readonly string currentIpv4Address;

        public NetworkSettingsDialogViewModel(NetworkSettingsDialogViewModelParameters parameters,
                                              IHelpService helpService,
                                              IAddressAvailabilityService addressAvailabilityService,
                                              IViewService viewService)
            : base(HelpId.DeviceTile_NetworkSettings, helpService)
        {
            this.addressAvailabilityService = addressAvailabilityService;
            this.viewService = viewService;

            Parameter.RequiresNotNull(parameters);

            // Kept apart from StaticIpAddress so that keeping the device's present address as the
            // static one skips the availability probe, which would otherwise find the device
            // itself occupying it.
            currentIpv4Address = parameters.CurrentIpv4Address;
            UseDhcp = parameters.UseDhcp;
            StaticIpAddress = parameters.InitialStaticIpAddress;
            SubnetMask = parameters.SubnetMask;
            DefaultRouter = parameters.DefaultRouter;
        }

        public bool UseDhcp
        {
            get => Get<bool>();
            set => Set(value);
        }

        public string StaticIpAddress
        {
            get => Get<string>();
            set => Set(value);
        }

        public string SubnetMask
        {
            get => Get<string>();
            set => Set(value);
        }

        public string DefaultRouter
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Returning false keeps the dialog open; with DHCP on no check is made and OK always
        /// succeeds.
        /// </summary>
        protected override async Task<bool> OnOkAsync()
        {
            if (!UseDhcp && await WarnIfAddressNotAvailableAsync())
            {
                return false;
            }

            return true;
        }

        private async Task<bool> WarnIfAddressNotAvailableAsync()
        {
            // Short-circuits, so the probe runs only when the address was changed. Any result
            // other than Unavailable counts as free.
            var addressInUse = currentIpv4Address != StaticIpAddress &&
                (await addressAvailabilityService.IsAddressAvailableAsync(StaticIpAddress)) == AvailabilityResult.Unavailable;

            if (addressInUse)
            {
                this.viewService.ShowMessageBox(Resources.NetworkSettings_IpAddressInUse, Resources.NetworkSettings_Title,
                                                MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }

            return false;
        }
    }
}
