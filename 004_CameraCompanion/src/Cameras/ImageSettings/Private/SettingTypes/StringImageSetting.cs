/*
 * String-valued image setting that relies entirely on the base class for storage and string
 * conversion.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.SettingTypes
{
    internal class StringImageSetting : ImageSetting<string>
    {
        public StringImageSetting(bool isSupported, string parameterPath, string value = null)
            : base(isSupported, parameterPath, value)
        {
        }
    }
}
