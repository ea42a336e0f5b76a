/*
 * Covariant tree contract whose single operation enumerates leaf values; out T lets a tree of a
 * derived type be used as a tree of its base.
 */
using System.Collections.Generic;

namespace CameraCompanion.SignIn.OpenId.Tree
{
    public interface INavigationTree<out T>
    {
        IEnumerable<T> GetAllLeafs();
    }
}
