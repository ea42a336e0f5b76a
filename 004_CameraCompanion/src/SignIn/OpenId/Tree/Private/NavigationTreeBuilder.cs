/*
 * Builds a tree from flat values by linking each node to the first node whose Id equals its
 * ParentId; nodes with no such match become roots.
 */
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.SignIn.OpenId.Tree.Private
{
    internal class NavigationTreeBuilder : INavigationTreeBuilder
    {
        public INavigationTree<T> BuildTree<T>(IEnumerable<T> treeValues) where T : ITreeValue
        {
            var nodes = new HashSet<TreeNode<T>>(treeValues.Select(folder => new TreeNode<T>(folder)));
            var roots = new HashSet<TreeNode<T>>();

            foreach (var treeItem in nodes)
            {
                // This is a linear search per node, so building takes time quadratic in the item
                // count. Nodes are enumerated from a HashSet, so root and child order need not
                // follow the input order.
                treeItem.Parent = nodes.FirstOrDefault(item => item.Value.Id.Equals(treeItem.Value.ParentId));

                if (treeItem.Parent == null)
                {
                    roots.Add(treeItem);
                }
                else
                {
                    treeItem.Parent.AddChild(treeItem);
                }
            }

            return new NavigationTree<T>(roots.ToList());
        }
    }
}
