// Stand-in for the maker's Axis.Vapix device API: builds an enum definition when the device lists the allowed values.
namespace Axis.Vapix.Param.ParameterDefinitions
{
    using System.Collections.Generic;
    using System.Linq;

    public partial class ParameterDefinition
    {
        /// <summary>
        /// <paramref name="options"/> is "key:label,key:label..." as the simulated device lists a parameter's allowed values,
        /// or "min..max" for an integer range; without it the type follows the value.
        /// </summary>
        public static ParameterDefinition FromValue(string name, string value, string options)
        {
            if (string.IsNullOrEmpty(options))
            {
                return FromValue(name, value);
            }

            var range = options.Split(new[] { ".." }, System.StringSplitOptions.None);
            if (range.Length == 2 && int.TryParse(value, out _) && int.TryParse(range[0], out var min) && int.TryParse(range[1], out var max))
            {
                return new IntegerParameter(name, value, min, max);
            }

            var valueList = options.Split(',')
                .Select(option => option.Split(new[] { ':' }, 2))
                .Select(parts => new KeyValuePair<string, string>(parts[0], parts.Length > 1 ? parts[1] : parts[0]));
            return new EnumParameter(name, value, valueList);
        }
    }
}
