// Stand-in for the maker's Axis.Vapix device API: the parameter definitions a device reports.
namespace Axis.Vapix.Param.ParameterDefinitions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ParameterTree
    {
        // The definitions are kept as a tree (RootNode): nodes grafted in later are found by Parameters too.

        public ParameterTree(string firmwareVersion, IEnumerable<ParameterDefinition> definitions)
        {
            FirmwareVersion = firmwareVersion;
            RootNode = Node.Build(definitions);
        }

        public Node RootNode { get; }

        public string FirmwareVersion { get; }

        /// <summary>The definitions whose names equal or start with <paramref name="nameOrGroup"/>; all when it is null.</summary>
        public IEnumerable<ParameterDefinition> Parameters(string nameOrGroup = null)
            => nameOrGroup == null
                ? RootNode.Definitions()
                : RootNode.Definitions().Where(d => d.Name.Equals(nameOrGroup, StringComparison.OrdinalIgnoreCase) || d.Name.StartsWith(nameOrGroup + ".", StringComparison.OrdinalIgnoreCase));
    }

    public partial class ParameterDefinition
    {
        public ParameterDefinition(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }

        public static ParameterDefinition FromValue(string name, string value)
        {
            if (value == "yes" || value == "no")
            {
                return new BoolParameter(name, value);
            }

            return int.TryParse(value, out _) ? new IntegerParameter(name, value) : new StringParameter(name, value);
        }
    }

    public class StringParameter : ParameterDefinition
    {
        public StringParameter(string name, string value)
            : base(name, value)
        {
        }
    }

    public partial class IntegerParameter : ParameterDefinition
    {
        public IntegerParameter(string name, string value)
            : base(name, value)
        {
        }

        public int IntValue => int.Parse(base.Value);
    }

    public partial class BoolParameter : ParameterDefinition
    {
        public BoolParameter(string name, string value)
            : base(name, value)
        {
        }

        public bool BoolValue => base.Value == "yes";
    }
}
