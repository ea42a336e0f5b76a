/*
 * View model of one image settings group, naming the group and saying whether it is supported.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal interface IImageSettingsGroupViewModel : IViewModelBase
    {
        string Name { get; }
        ImageSettingsGroup ImageSettingsGroup { get; }
        bool IsSupported { get; }
    }
}
