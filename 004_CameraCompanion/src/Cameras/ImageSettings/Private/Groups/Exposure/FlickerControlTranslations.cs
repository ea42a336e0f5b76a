/*
 * Supplies localized display labels for the raw flicker control enum values, keyed by the value
 * strings the camera reports, under the flicker control setting's name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CameraCompanion.Cameras.ImageSettings.Private.Translation;
using CameraCompanion.Cameras.ImageSettings.Private.Translation;
using CameraCompanion.Properties;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Exposure
{
    internal class FlickerControlTranslations : IEnumTranslations
    {
        public string ImageSettingName => Resources.ExposureSetting_FlickerControl;

        /// <summary>
        /// The expression body builds a new dictionary on every read. Keys use the default ordinal,
        /// case-sensitive comparer, so "Auto" would not match "auto". A value with no key here gets
        /// no label from this map.
        /// </summary>
        public IReadOnlyDictionary<string, string> Translations => new ReadOnlyDictionary<string, string>(new Dictionary<string, string>
        {
            {"auto", Resources.KnownFlickerControlValues_Automatic},
            {"manual", Resources.KnownFlickerControlValues_Manual},
            {"flickerfree50", Resources.KnownFlickerControlValues_FlickerFree50Hz},
            {"flickerfree60", Resources.KnownFlickerControlValues_FlickerFree60Hz},
            {"flickerreduced50", Resources.KnownFlickerControlValues_FlickerReduced50Hz},
            {"flickerreduced60", Resources.KnownFlickerControlValues_FlickerReduced60Hz},
            {"hold", Resources.KnownFlickerControlValues_HoldCurrent}
        });
    }
}
