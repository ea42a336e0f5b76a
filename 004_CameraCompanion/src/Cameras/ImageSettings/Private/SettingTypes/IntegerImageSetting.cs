/*
 * Integer setting with optional bounds. Both bounds must be set for KnownExposureValues to find
 * any value in range.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.SettingTypes
{
    internal class IntegerImageSetting : ImageSetting<int?>
    {
        /// <summary>
        /// Value and both bounds default to null when they are not passed.
        /// </summary>
        public IntegerImageSetting(bool isSupported, string parameterPath, int? value = null, int? minimumValue = null, int? maximumValue = null)
            : base(isSupported, parameterPath, value)
        {
            MinimumValue = minimumValue;
            MaximumValue = maximumValue;
        }

        public int? MinimumValue { get; }
        public int? MaximumValue { get; }
    }
}
