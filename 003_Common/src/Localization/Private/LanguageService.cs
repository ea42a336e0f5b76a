namespace Common.Localization.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Common.Settings;

    /// <summary>
    /// The user interface language: the one the user chose (the preferred language setting), else the
    /// one the program was installed in, else the operating system's, each taken only when the
    /// program has it (English, or a culture-named folder of satellite assemblies beside the
    /// program); English is the last fallback.
    /// </summary>
    [SingleInstance]
    internal class LanguageService : ILanguageService, ILocalizationInitializer
    {
        private const string DefaultLanguageCode = "en";

        private readonly IPreferredLanguageSetting preferredLanguageSetting;
        private readonly ILanguageRegistryReader languageRegistryReader;
        private readonly IDirectoryHelper directoryHelper;
        private readonly IEntryAssemblyPath entryAssemblyPath;
        private readonly ILanguageSetting languageSetting;

        public LanguageService(
            IPreferredLanguageSetting preferredLanguageSetting,
            ILanguageRegistryReader languageRegistryReader,
            IDirectoryHelper directoryHelper,
            IEntryAssemblyPath entryAssemblyPath,
            ILanguageSetting languageSetting)
        {
            this.preferredLanguageSetting = preferredLanguageSetting;
            this.languageRegistryReader = languageRegistryReader;
            this.directoryHelper = directoryHelper;
            this.entryAssemblyPath = entryAssemblyPath;
            this.languageSetting = languageSetting;
        }

        public IReadOnlyList<Language> GetInstalledLanguages()
        {
            var languages = new List<Language> { new Language(DefaultLanguageCode) };
            foreach (var directoryName in directoryHelper.EnumerateDirectories(entryAssemblyPath.Value))
            {
                var language = TryCreateLanguage(directoryName);
                if (language != null && !languages.Contains(language))
                {
                    languages.Add(language);
                }
            }

            return languages;
        }

        public Language GetSelectedLanguage() => new Language(GetSelectedLanguageCode());

        public string GetSelectedLanguageCode()
        {
            var preferred = preferredLanguageSetting.Value;
            if (!string.IsNullOrWhiteSpace(preferred))
            {
                // A chosen language is used as it is, so SetCurrentLanguage can refuse it if it is
                // not installed.
                return preferred;
            }

            var installed = GetInstalledLanguages();
            return FindInstalled(installed, languageRegistryReader.GetInstallationLanguage())
                ?? FindInstalled(installed, CultureInfo.InstalledUICulture.Name)
                ?? DefaultLanguageCode;
        }

        public string GetSelectedLanguageEnglish() => TryCreateLanguage(GetSelectedLanguageCode())?.EnglishName ?? string.Empty;

        public void UpdateLanguage(Language language)
        {
            preferredLanguageSetting.Value = language.Code;
        }

        public bool SetCurrentLanguage(Thread uiThread)
        {
            var code = GetSelectedLanguageCode();
            var language = TryCreateLanguage(code);
            if (language == null || !GetInstalledLanguages().Contains(language))
            {
                Log.Warn("The language {0} is not supported.", code);
                return false;
            }

            Log.Info("Setting UI language {0}", language.Code);
            uiThread.CurrentUICulture = CultureInfo.GetCultureInfo(language.Code);
            languageSetting.CurrentLanguage = language.Code;
            return true;
        }

        private static string FindInstalled(IReadOnlyList<Language> installed, string code)
        {
            var language = TryCreateLanguage(code);
            while (language != null)
            {
                if (installed.Contains(language))
                {
                    return language.Code;
                }

                // "sv-SE" falls back to "sv" and then stops at the invariant culture.
                var parent = CultureInfo.GetCultureInfo(language.Code).Parent;
                language = string.IsNullOrEmpty(parent.Name) ? null : new Language(parent.Name);
            }

            return null;
        }

        private static Language TryCreateLanguage(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
            {
                return null;
            }

            try
            {
                var culture = CultureInfo.GetCultureInfo(code);
                return string.IsNullOrEmpty(culture.Name) ? null : new Language(culture.Name);
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }
    }
}
