/*
 * Maps raw white balance values reported by the camera to localized display texts, grouped under
 * the white balance setting name. Ten raw values are covered. Any other value has no entry in this
 * dictionary.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Appearance
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using CameraCompanion.Cameras.ImageSettings.Private.Translation;
    using CameraCompanion.Properties;

    internal class WhiteBalanceTranslations : IEnumTranslations
    {
        /// <summary>
        /// This must use the same resource text as the white balance view model's label.
        /// </summary>
        public string ImageSettingName => Resources.AppearanceSetting_WhiteBalance;

        /// <summary>
        /// A new dictionary is built on every get, so the resource strings are read at that moment
        /// and each caller receives its own instance. Keys use the default case-sensitive ordinal
        /// comparison, so "Auto" would not match "auto".
        /// </summary>
        public IReadOnlyDictionary<string, string> Translations
            => new ReadOnlyDictionary<string, string>(
                new Dictionary<string, string>
                    {
                        { "auto", Resources.KnownWhiteBalanceValues_Automatic },
                        { "auto_wide", Resources.KnownWhiteBalanceValues_AutomaticWide },
                        { "auto_outdoor", Resources.KnownWhiteBalanceValues_AutomaticOutdoor },
                        { "manual", Resources.KnownWhiteBalanceValues_Manual },
                        { "hold", Resources.KnownWhiteBalanceValues_HoldCurrent },
                        { "fixed_outdoor1", Resources.KnownWhiteBalanceValues_FixedOutdoor1 },
                        { "fixed_outdoor2", Resources.KnownWhiteBalanceValues_FixedOutdoor2 },
                        { "fixed_indoor", Resources.KnownWhiteBalanceValues_FixedIndoor },
                        { "fixed_fluor1", Resources.KnownWhiteBalanceValues_FixedFluorescent1 },
                        { "fixed_fluor2", Resources.KnownWhiteBalanceValues_FixedFluorescent2 },
                    });
    }
}
