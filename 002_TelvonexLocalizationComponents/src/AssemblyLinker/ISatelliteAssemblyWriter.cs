using System.Collections.Generic;

namespace Telvonex.Localization.Components.AssemblyLinker
{
    /// <summary>
    /// Contract for packing translated resource files into one satellite assembly per language.
    /// Implementations write to the destination folder given by the caller.
    /// </summary>
    public interface ISatelliteAssemblyWriter
    {
        /// <summary>
        /// Embeds the temp resources into a satellite assembly for the given language.
        /// </summary>
        /// <param name="sourceFile">The location of the source assembly.</param>
        /// <param name="tempResourceFilePaths">The list of temp files matching the satellite assembly structure.</param>
        /// <param name="language">The language to create an assembly for.</param>
        /// <param name="destination">The folder to create the satellite assembly in.</param>
        void WriteSatelliteAssemblyWithLinker(
            string sourceFile, 
            IEnumerable<string> tempResourceFilePaths, 
            string language,
            string destination);
    }
}
