namespace CameraCompanion.SetupWizard
{
    /// <summary>
    /// One page of a wizard. Arriving on it hands it the result gathered so far; leaving it forward
    /// lets it add its own part.
    /// </summary>
    internal interface IWizardPage : global::Common.Help.IHelpSource
    {
        bool CanNavigateToNext { get; }

        bool CanNavigateToPrevious { get; }

        bool CanCancel { get; }

        /// <summary>
        /// True when the page has nothing to show for the current result; the wizard passes over it.
        /// </summary>
        bool IsSkipped { get; }

        void ApplyConfigurationResult(ConfigurationResult configurationResult, WizardDirection direction);

        void AppendConfigurationResult(ConfigurationResult configurationResult);

        /// <summary>
        /// False keeps the wizard on the page.
        /// </summary>
        bool OnNavigatingToNext();

        /// <summary>
        /// False keeps the wizard on the page.
        /// </summary>
        bool OnNavigatingToPrevious();
    }
}
