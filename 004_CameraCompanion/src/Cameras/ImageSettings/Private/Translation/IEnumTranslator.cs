/*
 * Declares translation of a read-only list of enum setting values. The values are picked by image
 * setting name, and a read-only list is returned.
 */
using System.Collections.Generic;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Translation
{
    internal interface IEnumTranslator
    {
        IReadOnlyList<EnumImageSettingValue> GetTranslatedEnumImageSettingValues(string imageSettingName, IReadOnlyList<EnumImageSettingValue> values);
    }
}
