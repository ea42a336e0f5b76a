// Stand-in for the maker's Axis.Vapix device API: a parameter whose value is one key of a list of key/label pairs.
namespace Axis.Vapix.Param.ParameterDefinitions
{
    using System.Collections.Generic;
    using System.Linq;

    public class EnumParameter : StringParameter
    {
        public EnumParameter()
            : this(null, null, new List<KeyValuePair<string, string>>())
        {
        }

        public EnumParameter(string name, string value, IEnumerable<KeyValuePair<string, string>> valueList)
            : base(name, value)
        {
            ValueList = valueList.ToList();
        }

        /// <summary>The keys the device accepts as value, each with its display label, in device order.</summary>
        public IReadOnlyList<KeyValuePair<string, string>> ValueList { get; }
    }
}
