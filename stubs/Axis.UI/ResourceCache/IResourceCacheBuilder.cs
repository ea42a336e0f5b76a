// Stand-in for the maker's Axis.UI library: builds the cache of the application's resources.
namespace Axis.UI.ResourceCache
{
    public interface IResourceCacheBuilder
    {
        void BuildCache();
    }
}
