// Stand-in for the maker's Axis.Vapix device API: the base of every parameter definition, named by its full dotted name.
namespace Axis.Vapix.Param.ParameterDefinitions
{
    public abstract class Parameter
    {
        public abstract string FullName { get; }
    }

    public partial class ParameterDefinition : Parameter
    {
    }
}
