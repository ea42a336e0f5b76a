/*
 * A tree node holding a value, its parent, and a read-only view of its children that only AddChild
 * inside this assembly can extend.
 */
using System.Collections.Generic;

namespace CameraCompanion.SignIn.OpenId.Tree.Private
{
    internal class TreeNode<T>
    {
        private readonly List<TreeNode<T>> children = new List<TreeNode<T>>();

        public TreeNode(T value) => Value = value;

        public T Value { get; }

        public IReadOnlyList<TreeNode<T>> Children => children;

        public TreeNode<T> Parent { get; internal set; }

        internal void AddChild(TreeNode<T> child)
        {
            children.Add(child);
        }
    }
}
