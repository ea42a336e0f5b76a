/*
 * A string setting that also carries its list of selectable values.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;

namespace CameraCompanion.Cameras.ImageSettings.Private.SettingTypes
{
    internal class EnumImageSetting : StringImageSetting
    {
        public EnumImageSetting(bool isSupported, string parameterPath, string value = null,
            IReadOnlyList<EnumImageSettingValue> enumValues = null)
            : base(isSupported, parameterPath, value)
        {
            // A missing list becomes empty, so EnumValues is never null.
            EnumValues = enumValues ?? new List<EnumImageSettingValue>();
        }

        public IReadOnlyList<EnumImageSettingValue> EnumValues { get; }
    }
}
