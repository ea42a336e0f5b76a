// Stand-in for the maker's Axis.Vapix device API: the texts a yes/no parameter is written with.
namespace Axis.Vapix.Param.ParameterDefinitions
{
    public partial class BoolParameter
    {
        public string TrueValue => "yes";

        public string FalseValue => "no";
    }
}
