// Stand-in for the maker's Axis.Vapix device API: the full dotted name of a parameter definition.
namespace Axis.Vapix.Param.ParameterDefinitions
{
    public partial class ParameterDefinition
    {
        public override string FullName => Name;
    }
}
