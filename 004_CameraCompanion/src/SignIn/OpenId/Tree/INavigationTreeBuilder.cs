/*
 * Builds a navigation tree from a flat sequence; the ITreeValue constraint gives each value an Id
 * and ParentId.
 */
using System.Collections.Generic;

namespace CameraCompanion.SignIn.OpenId.Tree
{
    public interface INavigationTreeBuilder
    {
        INavigationTree<T> BuildTree<T>(IEnumerable<T> values)
            where T : ITreeValue;
    }
}
