/*
 * Immutable pairing of an installed language with a flag telling whether it was the selected
 * language when the list was built.
 */
namespace CameraCompanion.Configuration.LanguageSelection.Private
{
    using global::Common.Localization;

    internal class LanguageViewModel
    {
        public LanguageViewModel(bool isSelected, Language language)
        {
            this.IsSelected = isSelected;
            this.Language = language;
        }

        public bool IsSelected { get; }

        public Language Language { get; }
    }
}
