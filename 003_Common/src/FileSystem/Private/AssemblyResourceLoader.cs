namespace Common.FileSystem.Private
{
    using System.IO;
    using System.Linq;
    using System.Reflection;

    using Axis.Core.Contracts;

    /// <summary>
    /// Implementation of IAssemblyResourceLoader to load the resources
    /// from the entry assembly.
    /// </summary>
    internal class AssemblyResourceLoader : IAssemblyResourceLoader
    {
        /// <summary>
        /// Looks up a resource value from an Assembly manifest and returns it as a Stream.
        /// Only the resource name needs to be passed in 
        /// (works only with the ObbeVia dlls for the resource lookup).
        /// </summary>
        /// <param name="resourceName">Resource name to load a stream for.</param>
        /// <returns>A read-only Stream object that represents the given resource.</returns>
        public Stream GetResourceStreamFromName(string resourceName)
        {
            // Only null is rejected; an empty name matches any resource.
            Parameter.RequiresNotNull(resourceName);

            var resourcePath = GetResourcePathFromName(resourceName);
            // Returns null if the entry assembly has no manifest resource with this exact name.
            return Assembly.GetEntryAssembly().GetManifestResourceStream(resourcePath);
        }

        /// <summary>
        /// Find resource path from the resource name.
        /// </summary>
        /// <param name="resourceName">Resource.</param>
        /// <returns>Path of the resource.</returns>
        private static string GetResourcePathFromName(string resourceName)
        {
            // Both methods read the entry assembly, so they fail when it is null, such as when
            // called from unmanaged hosts.
            Parameter.RequiresNotNull(resourceName);

            var assembly = Assembly.GetEntryAssembly();

            // The first resource whose name ends with the given name wins, ignoring case; a short
            // name can match several resources, and no match throws InvalidOperationException.
            return assembly.GetManifestResourceNames().First(resource => resource.EndsWith(resourceName, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
