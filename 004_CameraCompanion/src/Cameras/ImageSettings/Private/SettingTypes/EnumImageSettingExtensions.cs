/*
 * Returns a new enum setting whose option labels have each been passed through a mapping function.
 * The support flag, path, current value and raw option values are copied as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using Common.Extensions;

namespace CameraCompanion.Cameras.ImageSettings.Private.SettingTypes
{
    internal static class EnumImageSettingExtensions
    {
        public static EnumImageSetting WithTransformedNiceValues(this EnumImageSetting source, Func<string, string> niceValueToNewNiceValueMap)
        {
            Parameter.RequiresNotNull(source);
            Parameter.RequiresNotNull(niceValueToNewNiceValueMap);

            // Select is lazy, so the mapping runs when ToReadOnlyList enumerates the projection
            // below, not on this line.
            IEnumerable<EnumImageSettingValue> transformedEnumValues = source.EnumValues.Select(enumValue => enumValue.WithNiceValue(niceValueToNewNiceValueMap));

            return new EnumImageSetting(source.IsSupported, source.ParameterPath, source.Value, transformedEnumValues.ToReadOnlyList());
        }

        private static EnumImageSettingValue WithNiceValue(this EnumImageSettingValue enumValue, Func<string, string> niceValueToNewNiceValueMap)
        {
            // Only the label changes; Value, the sole basis of equality, is kept.
            return new EnumImageSettingValue(enumValue.Value, niceValueToNewNiceValueMap(enumValue.NiceValue));
        }
    }
}
