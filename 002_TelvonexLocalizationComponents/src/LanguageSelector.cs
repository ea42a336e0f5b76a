using System.Collections.Generic;
using System.IO;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Telvonex.Localization.Components.Translation;

namespace Telvonex.Localization.Components
{
    /// <summary>
    /// Selects the languages to translate into: the one given, or for "**" every language folder
    /// (root\de-DE, root\fr-FR ...) under the translation root folder.
    /// </summary>
    public class LanguageSelector : ILanguageSelector
    {
        private const string AllLanguages = "**";

        private readonly IDirectoryHelper directoryHelper;

        public LanguageSelector(IDirectoryHelper directoryHelper)
        {
            this.directoryHelper = directoryHelper;
        }

        public IEnumerable<string> GetLanguages(string translationFolder, string language)
        {
            Parameter.RequiresNotNullOrWhiteSpace(language, nameof(language));

            if (language != AllLanguages)
            {
                return new[] { language };
            }

            var languages = directoryHelper.EnumerateDirectories(translationFolder).Select(Path.GetFileName).ToList();
            Log.Info("Languages found in {0}: {1}", translationFolder, string.Join(", ", languages));
            return languages;
        }
    }
}
