/*
 * A typed image setting view model with a name, a support flag and a value that can be read and
 * written.
 */
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal interface IImageSettingViewModel<T> : IBindableImageSettingViewModel
    {
        string Name { get; }
        bool IsSupported { get; }
        T Value { get; set; }
    }
}
