using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.GeneralSettings
{
    /// <summary>
    /// The camera name panel of one camera in the configuration list (built per camera by
    /// CameraConfigurationViewModel).
    /// </summary>
    internal interface ICameraNameViewModel : IViewModelBase
    {
    }
}
