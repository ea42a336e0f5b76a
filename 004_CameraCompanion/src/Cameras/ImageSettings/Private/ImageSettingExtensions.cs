/*
 * Extension methods that turn raw image settings into enum or boolean settings for the UI. The
 * public enum overloads first settle which values are allowed and which one is selected. They then
 * hand off to one private generic helper, which renders each value through the source setting's
 * own string form and pairs it with a display text. EnumToBoolImageSetting checks that both
 * strings exist among the enum values before converting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using Common.Extensions;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal static class ImageSettingExtensions
    {
        public static EnumImageSetting ToEnumImageSetting(this StringImageSetting source,
            IReadOnlyList<string> permittedValues,
            Func<string, string> toNiceValue, bool currentValueAutomaticallyAllowed = true)
        {
            Parameter.RequiresNotNull(source, nameof(source));
            Parameter.RequiresNotNull(permittedValues, nameof(permittedValues));
            Parameter.RequiresNotNull(toNiceValue, nameof(toNiceValue));

            // The set starts from the permitted values, so duplicates collapse. When
            // currentValueAutomaticallyAllowed is true, a real current value is added even if the
            // camera did not list it.
            var currentValue = source.Value;
            var allowedValues = new HashSet<string>(permittedValues);
            if (currentValueAutomaticallyAllowed)
            {
                if (!string.IsNullOrWhiteSpace(currentValue))
                {
                    allowedValues.Add(currentValue);
                }
                else
                {
                    // Reached only for a null or blank current value. When the permitted list
                    // lacks it, the first value the set enumerates is selected instead, or null
                    // when there are no permitted values.
                    if (!permittedValues.Contains(currentValue))
                    {
                        currentValue = allowedValues.FirstOrDefault();
                    }
                }
                
            }

            return source.ToEnumImageSetting(allowedValues, currentValue, toNiceValue);
        }
        
        public static EnumImageSetting ToEnumImageSetting(this IntegerImageSetting source,
            IReadOnlyList<int> permittedValues,
            Func<int, string> toNiceValue)
        {
            Parameter.RequiresNotNull(source, nameof(source));
            Parameter.RequiresNotNull(permittedValues, nameof(permittedValues));
            Parameter.RequiresNotNull(toNiceValue, nameof(toNiceValue));

            // Selects the permitted value nearest the current one, with null treated as 0. With
            // current 7 and permitted [0, 5, 10], the distances are 7, 2 and 3, so 5 wins. OrderBy
            // is stable, so ties keep list order: current 5 with [0, 10] gives 0. An empty list
            // gives 0.
            var closestValue = permittedValues.OrderBy(value => Math.Abs(source.Value.GetValueOrDefault() - value)).FirstOrDefault();
            // Values are lifted to int? because the generic helper's constraint needs the same
            // value type as IntegerImageSetting's base ImageSetting<int?>.
            return source.ToEnumImageSetting(permittedValues.Select(i => (int?)i), closestValue, i => toNiceValue.Invoke((int)i));
        }

        public static BoolImageSetting EnumToBoolImageSetting(this EnumImageSetting source,
            string trueValue, string falseValue)
        {
            Parameter.RequiresNotNull(source, nameof(source));
            Parameter.RequiresNotNullOrWhiteSpace(trueValue, nameof(trueValue));
            Parameter.RequiresNotNullOrWhiteSpace(falseValue, nameof(falseValue));

            // If either string is missing from the enum's values, the result is an unsupported
            // boolean setting with no value and no true or false strings.
            if (!source.EnumValues.Contains(value => value.Value == trueValue) ||
                !source.EnumValues.Contains(value => value.Value == falseValue))
            {
                return new BoolImageSetting(false, source.ParameterPath);
            }
            return source.ToBoolImageSetting(trueValue, falseValue);
        }

        public static BoolImageSetting ToBoolImageSetting<T>(this ImageSetting<T> source,
            T trueValue, T falseValue)
        {
            Parameter.RequiresNotNull(source, nameof(source));

            // The boolean is true only when the current value equals trueValue. The stored true
            // and false strings come from the source setting's own string rendering.
            return new BoolImageSetting(source.IsSupported, source.ParameterPath,
                source.Value.Equals(trueValue), source.GetStringRepresentation(trueValue),
                source.GetStringRepresentation(falseValue));
        }

        private static EnumImageSetting ToEnumImageSetting<TSetting, TValue>(this TSetting source,
            IEnumerable<TValue> permittedValues, TValue newValue,
            Func<TValue, string> toNiceValue)
            where TSetting : ImageSetting<TValue>
        {
            // Each entry pairs the raw string the camera uses with the display text from
            // toNiceValue. The selected value is rendered the same way, so it can be matched
            // against the entries.
            var enumeratedValues = permittedValues
                .Select(i => new EnumImageSettingValue(source.GetStringRepresentation(i), toNiceValue.Invoke(i)))
                .ToReadOnlyList();

            return new EnumImageSetting(source.IsSupported, source.ParameterPath,
                enumValues: enumeratedValues, value: source.GetStringRepresentation(newValue));
        }
    }
}
