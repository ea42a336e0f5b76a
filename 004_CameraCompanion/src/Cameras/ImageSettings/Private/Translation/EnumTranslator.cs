/*
 * Replaces the display names of enum values using the first registered translation set whose
 * ImageSettingName matches. Raw values are kept, so they still match what the camera expects.
 * Values without a translation, or settings without any translation set, pass through unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using Common.Extensions;

namespace CameraCompanion.Cameras.ImageSettings.Private.Translation
{
    internal class EnumTranslator : IEnumTranslator
    {
        private readonly IEnumerable<IEnumTranslations> translations;

        public EnumTranslator(IEnumerable<IEnumTranslations> translations)
        {
            this.translations = translations;
        }

        public IReadOnlyList<EnumImageSettingValue> GetTranslatedEnumImageSettingValues(string imageSettingName,
            IReadOnlyList<EnumImageSettingValue> values)
        {
            // With no matching set, the same list instance is returned unchanged.
            var translationDictionary = translations.FirstOrDefault(t => t.ImageSettingName == imageSettingName)?.Translations;
            if (translationDictionary != null)
            {
                return values.Select(v => GetTranslatedValue(v, translationDictionary)).ToReadOnlyList();
            }

            return values;
        }

        private static EnumImageSettingValue GetTranslatedValue(EnumImageSettingValue value,
            IReadOnlyDictionary<string, string> enumTranslations)
        {
            // The translation is looked up by the raw value, and the translated entry keeps that
            // raw value while replacing only the display text.
            return !enumTranslations.TryGetValue(value.Value, out var nameTranslation)
                ? value
                : new EnumImageSettingValue(value.Value, nameTranslation);
        }
    }
}
