/*
 * Maps the three raw IR cut filter values to localized texts under the IR cut filter setting name.
 * The raw value "yes" is shown as on and "no" as off.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.DayAndNight
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using CameraCompanion.Cameras.ImageSettings.Private.Translation;
    using CameraCompanion.Properties;

    internal class IrCutFilterTranslations : IEnumTranslations
    {
        public string ImageSettingName => Resources.DayAndNight_IrCutFilter;

        /// <summary>
        /// Rebuilt on every get; keys are matched case-sensitively.
        /// </summary>
        public IReadOnlyDictionary<string, string> Translations
            => new ReadOnlyDictionary<string, string>(
                new Dictionary<string, string>
                    {
                        { "auto", Resources.KnownIrCutFilterValues_Auto },
                        { "yes", Resources.KnownIrCutFilterValues_On },
                        { "no", Resources.KnownIrCutFilterValues_Off },
                    });
    }
}
