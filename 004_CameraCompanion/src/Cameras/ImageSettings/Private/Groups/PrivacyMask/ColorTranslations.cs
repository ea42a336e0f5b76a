/*
 * Supplies the enum translations for the privacy mask window colour: the localized name of that
 * setting, and a map from the colour keywords the camera uses to localized display text.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Translation;

    class ColorTranslations : IEnumTranslations
    {
        public string ImageSettingName => Properties.Resources.PrivacyMaskSettings_MaskWindowColor;

        /// <summary>
        /// Each read builds a new dictionary with the default case-sensitive comparer, so a key has
        /// to match exactly; "Black" would find no entry.
        /// </summary>
        public IReadOnlyDictionary<string, string> Translations => new ReadOnlyDictionary<string, string>(new Dictionary<string, string>
        {
            { "black", Properties.Resources.KnownPrivacyMaskColors_Black },
            { "grey", Properties.Resources.KnownPrivacyMaskColors_Gray },
            { "white", Properties.Resources.KnownPrivacyMaskColors_White },
            { "red", Properties.Resources.KnownPrivacyMaskColors_Red },
            { "blurred", Properties.Resources.KnownPrivacyMaskColors_Blurred }
        });
    }
}
