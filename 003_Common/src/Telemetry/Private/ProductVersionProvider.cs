/*
 * Reports the product version for telemetry.
 */
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Common.Telemetry.Private
{
    internal class ProductVersionProvider : IProductVersionProvider
    {
        public bool IsReleaseCandidate => true;

        /// <summary>
        /// Reads the entry assembly's informational version. It yields "Unknown" when there is no
        /// entry assembly or the attribute is absent.
        /// </summary>
        public string GetProductVersion() =>
            (Assembly
                .GetEntryAssembly()
                ?.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false) as AssemblyInformationalVersionAttribute[])
            ?.SingleOrDefault()?.InformationalVersion ?? "Unknown";

        /// <summary>
        /// The file version comes from the executing assembly, which can differ from the entry
        /// assembly used above.
        /// </summary>
        public string GetFileVersion() => FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
    }
}
