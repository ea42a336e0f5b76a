using System.IO;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Telvonex.Localization.Components.AssemblyLinker;
using Telvonex.Localization.Components.PseudoLocalizer;
using Telvonex.Localization.Components.Resources;
using Telvonex.Localization.Components.Translation;

namespace Telvonex.Localization.Components
{
    /// <summary>
    /// Sets up a resource app domain: its own log file and its DomainTranslationService.
    /// </summary>
    public static class Initializer
    {
        /// <summary>
        /// Sends this domain's log to folder\name.log, creating the folder when it is missing.
        /// </summary>
        public static void InitializeLogging(string folder, string name)
        {
            Directory.CreateDirectory(folder);
            var layout = new PatternLayout("%date [%thread] %-5level %message%newline");
            layout.ActivateOptions();
            var appender = new FileAppender { File = Path.Combine(folder, name + ".log"), AppendToFile = false, Layout = layout };
            appender.ActivateOptions();
            BasicConfigurator.Configure(appender);
        }

        public static DomainTranslationService ResolveDomainTranslationService()
        {
            var directoryHelper = new DirectoryHelper();
            return new DomainTranslationService(
                new PseudoLocalizerService(),
                new TranslationFileReader(),
                new ResourceMatcher(),
                new SatelliteAssemblyWriter(directoryHelper),
                directoryHelper);
        }
    }
}
