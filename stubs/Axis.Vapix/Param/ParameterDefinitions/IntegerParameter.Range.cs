// Stand-in for the maker's Axis.Vapix device API: the typed value of an integer parameter and its allowed range.
namespace Axis.Vapix.Param.ParameterDefinitions
{
    public partial class IntegerParameter
    {
        public IntegerParameter(string name, string value, int? minValue, int? maxValue)
            : this(name, value)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public new int Value => IntValue;

        /// <summary>Null when the device gives no range.</summary>
        public int? MinValue { get; }

        public int? MaxValue { get; }
    }
}
