namespace Common.Localization.Private
{
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;

    /// <summary>
    /// Manages localization language setting.
    /// </summary>
    [SingleInstance]
    internal class LanguageSetting : ILanguageSetting
    {
        /// <summary>
        /// Stays null until a setter call, because there is no default language.
        /// </summary>
        string currentLanguage;
        /// <summary>
        /// Gets or sets the current language code that is displayed when localized.
        /// </summary>
        public string CurrentLanguage 
        {
            get
            {
                // Reading before any assignment throws rather than returning null, so callers must
                // set the language first.
                if (currentLanguage == null)
                {
                    throw new System.InvalidOperationException("The current language is not set.");
                }

                return currentLanguage;
            }            
            set
            {
                // Null is rejected, so once the property has been set it can never go back to the
                // unset state.
                Parameter.RequiresNotNull(value, "Current language cannot be set to null.");

                currentLanguage = value;
            }
        }
    }
}
