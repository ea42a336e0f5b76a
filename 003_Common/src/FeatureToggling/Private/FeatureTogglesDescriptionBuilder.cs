/*
 * Builds a one-line text summary of a type's toggles by reading each public static bool property
 * through reflection and joining "Name is enabled/disabled" entries.
 */
namespace Common.FeatureToggling.Private
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;

    internal class FeatureTogglesDescriptionBuilder : IFeatureTogglesDescriptionBuilder
    {
        private const string Enabled = "enabled";
        private const string Disabled = "disabled";
        private const string Separator = ", ";
        private const string Is = " is ";

        public string GetFeatureTogglesDescription(Type type)
        {
            // Null is passed as the target because only static properties are selected, and
            // filtering on bool keeps the cast safe.
            var descriptions = type.GetProperties(BindingFlags.Static | BindingFlags.Public)
                                    .Where(p => p.PropertyType == typeof(bool))
                                    .Select(p => p.Name + Is + (((bool)p.GetValue(null, null)) ? Enabled : Disabled));

            // For example, two properties A=false and B=true give "Feature toggles: A is disabled,
            // B is enabled". Aggregate without a seed throws InvalidOperationException if no
            // property matches.
            return string.Format(CultureInfo.CurrentCulture, "Feature toggles: {0}", descriptions.Aggregate((a, b) => a + Separator + b));
        }
    }
}
