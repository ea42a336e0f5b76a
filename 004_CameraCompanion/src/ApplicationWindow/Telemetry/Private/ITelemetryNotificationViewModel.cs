using Axis.UI.Mvvm;

namespace CameraCompanion.ApplicationWindow.Telemetry.Private
{
    internal interface ITelemetryNotificationViewModel : IViewModelBase
    {
    }
}
