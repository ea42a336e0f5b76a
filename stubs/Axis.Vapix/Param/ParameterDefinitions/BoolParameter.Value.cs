// Stand-in for the maker's Axis.Vapix device API: the typed value of a yes/no parameter.
namespace Axis.Vapix.Param.ParameterDefinitions
{
    public partial class BoolParameter
    {
        public new bool Value => BoolValue;
    }
}
