using System;
using System.IO;

namespace Telvonex.Localization.Components
{
    /// <summary>
    /// Tells where the per-file translation logs are written: ResourceDomainHandler sets up one log
    /// file there for each source file it handles in its own app domain.
    /// </summary>
    public class LogFolderService
    {
        /// <summary>
        /// Gets the log folder, "Logs" beside the running tool.
        /// </summary>
        public string LogFolder { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
    }
}
