// Stand-in for the maker's Axis.UI library: walks the application resources (and the dialog
// resources) once, so every deferred resource is created before the first window needs it.
namespace Axis.UI.ResourceCache
{
    using System.Collections;
    using System.Windows;
    using Axis.Core.Logging;

    public class ResourceCacheBuilder : IResourceCacheBuilder
    {
        public void BuildCache()
        {
            var count = Load(Application.Current?.Resources);
            count += Load(DialogResourcesExtension.Resources);
            Log.Info("Resource cache built with {0} resources", count);
        }

        private static int Load(ResourceDictionary dictionary)
        {
            if (dictionary == null)
            {
                return 0;
            }

            var count = 0;
            foreach (DictionaryEntry entry in dictionary)
            {
                count++;
            }

            foreach (var merged in dictionary.MergedDictionaries)
            {
                count += Load(merged);
            }

            return count;
        }
    }
}
