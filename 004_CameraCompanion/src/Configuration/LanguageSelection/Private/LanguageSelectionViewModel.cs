namespace CameraCompanion.Configuration.LanguageSelection.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using Axis.UI.Mvvm;
    using global::Common.Localization;

    internal class LanguageSelectionViewModel : ViewModelBase
    {
        public LanguageSelectionViewModel(ILanguageService languageService)
        {
            var currentLanguage = languageService.GetSelectedLanguage();

            // Sorted so the menu order stays stable; the current language is flagged as selected.
            this.Languages = languageService.GetInstalledLanguages()
                            .OrderBy(language => language)
                            .Select(language => new LanguageViewModel(language == currentLanguage, language))
                            .ToList();
        }

        public List<LanguageViewModel> Languages
        { 
            get; 
        }

        // Do not know why, but the converter is called even if the property has not been bound why we need this property
        // here even if it could be re-added again later.
        public bool IsMultipleLanguagesAvailable      
        {
            get
            {
                return this.Languages.Count > 1;
            }
        }
    }
}
