using Axis.UI.Mvvm;

namespace CameraCompanion.ApplicationWindow.Telemetry
{
    internal interface ITelemetrySettingDialogViewModel : IViewModelBase
    {
        bool SetTelemetryEnabledSetting { get; set; }
    }
}
