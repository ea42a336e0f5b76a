/*
 * Dialog view model that lets the user turn telemetry on or off. OnLoaded copies the service's
 * current state into the bound property. OnOk writes the state back only when the user changed it.
 */
using Common.Help;
using Common.Telemetry;

using System.Windows;

namespace CameraCompanion.ApplicationWindow.Telemetry.Private
{
    internal class TelemetrySettingDialogViewModel : HelpEnabledDialogViewModelBase, ITelemetrySettingDialogViewModel
    {
        private readonly ITelemetrySettingService telemetrySettingService;

        public TelemetrySettingDialogViewModel(ITelemetrySettingService telemetrySettingService,
            IHelpService helpService)
            : base(HelpId.TelemetryDialog, helpService)
        {
            this.telemetrySettingService = telemetrySettingService;
        }

        #region Properties

        public bool SetTelemetryEnabledSetting
        {
            // Stored through the base class's Get and Set helpers.
            get => Get<bool>();
            set => Set(value);
        }
        #endregion

        #region Overrides

        public override Visibility HelpVisibility => Visibility.Collapsed;

        public override void OnLoaded()
        {
            base.OnLoaded();
            SetTelemetryEnabledSetting = telemetrySettingService.IsEnabled;
        }

        protected override bool OnOk()
        {
            // If the choice is unchanged, neither Enable nor Disable is called. For example, if
            // the service is enabled and the box is left checked, the method returns at once, and
            // if the box is unchecked, Disable is called.
            if(telemetrySettingService.IsEnabled == SetTelemetryEnabledSetting)
            {
                return true;
            }

            if(SetTelemetryEnabledSetting)
            {
                telemetrySettingService.Enable();
            }
            else
            {
                telemetrySettingService.Disable();
            }
            // OK is accepted whether or not anything changed.
            return true;

        }

        #endregion
    }
}
