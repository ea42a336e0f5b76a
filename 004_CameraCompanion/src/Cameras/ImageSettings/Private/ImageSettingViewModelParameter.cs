/*
 * Bundles what an image setting view model needs: the handler that receives its changes, a display
 * name, the typed setting, and whether changing it needs the video reloaded. The constructor
 * checks the name and the setting through Parameter guards; the handler is stored as given,
 * without a check.
 */
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using Axis.Core.Contracts;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal class ImageSettingViewModelParameter<T, TU> where T : ImageSetting<TU>
    {
        public ImageSettingViewModelParameter(IImageSettingsChangedHandler imageSettingsChangedHandler, string name, T imageSetting, bool changingRequiresVideoReload = false)
        {
            Parameter.RequiresNotNullOrWhiteSpace(name);
            Parameter.RequiresNotNull(imageSetting);

            ImageSettingsChangedHandler = imageSettingsChangedHandler;
            Name = name;
            ImageSetting = imageSetting;
            ChangingRequiresVideoReload = changingRequiresVideoReload;
        }

        public IImageSettingsChangedHandler ImageSettingsChangedHandler { get; }

        public string Name { get; }

        public T ImageSetting { get; }

        public bool ChangingRequiresVideoReload { get; }
    }
}
