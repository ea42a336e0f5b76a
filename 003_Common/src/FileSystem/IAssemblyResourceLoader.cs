namespace Common.FileSystem
{
    using System.IO;

    /// <summary>
    /// Interface for a service that loads resources from main executing assembly and handles logging.
    /// </summary>
    public interface IAssemblyResourceLoader
    {
        /// <summary>
        /// Loads a resource stream from the name of the resource.
        /// </summary>
        /// <param name="resourceName">Name of the resource. (Example: Documents\MyDocument.rtf)</param>
        /// <returns>A stream containing the resource.</returns>
        Stream GetResourceStreamFromName(string resourceName);
    }
}
