// Stand-in for the maker's Axis.Vapix device API: one group or parameter in the tree of parameter definitions.
namespace Axis.Vapix.Param.ParameterDefinitions
{
    using System.Collections.Generic;
    using System.Linq;

    public class Node
    {
        public Node(string name, ParameterDefinition parameter = null)
        {
            Name = name;
            Parameter = parameter;
        }

        public string Name { get; }

        /// <summary>The definition at this node; null for a group.</summary>
        public ParameterDefinition Parameter { get; }

        public IList<Node> Children { get; } = new List<Node>();

        /// <summary>The definitions at this node and below it, in tree order.</summary>
        public IEnumerable<ParameterDefinition> Definitions()
            => (Parameter == null ? Enumerable.Empty<ParameterDefinition>() : new[] { Parameter }).Concat(Children.SelectMany(child => child.Definitions()));

        internal static Node Build(IEnumerable<ParameterDefinition> definitions)
        {
            var root = new Node(null);
            foreach (var definition in definitions)
            {
                var node = root;
                var parts = definition.Name.Split('.');
                for (var i = 0; i < parts.Length - 1; i++)
                {
                    var group = node.Children.FirstOrDefault(child => child.Parameter == null && child.Name == parts[i]);
                    if (group == null)
                    {
                        group = new Node(parts[i]);
                        node.Children.Add(group);
                    }

                    node = group;
                }

                node.Children.Add(new Node(parts[parts.Length - 1], definition));
            }

            return root;
        }
    }
}
