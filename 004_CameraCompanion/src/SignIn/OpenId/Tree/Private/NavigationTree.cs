/*
 * Collects the values of every leaf below the given roots, depth first, in root order and then
 * child-list order.
 */
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.SignIn.OpenId.Tree.Private
{
    internal class NavigationTree<T> : INavigationTree<T>
    {
        private readonly List<TreeNode<T>> roots;

        public NavigationTree(List<TreeNode<T>> roots) => this.roots = roots;

        public IEnumerable<T> GetAllLeafs()
        {
            var leafs = new List<T>();
            roots.ForEach(root => RetrieveLeafs(root, leafs));
            return leafs;
        }

        private void RetrieveLeafs(TreeNode<T> node, List<T> leafs)
        {
            // A node with no children is a leaf, so a root with no children is returned as a leaf
            // too. Recursion depth follows tree depth.
            if (node.Children.Any())
            {
                foreach (var child in node.Children)
                {
                    RetrieveLeafs(child, leafs);
                }
            }
            else
            {
                leafs.Add(node.Value);
            }
        }
    }
}
