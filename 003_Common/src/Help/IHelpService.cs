namespace Common.Help
{
    using Axis.UI.Mvvm;

    /// <summary>
    /// Interface for a service that shows help for a page.
    /// </summary>
    public interface IHelpService
    {
        /// <summary>
        /// Shows a help page.
        /// </summary>
        /// <param name="owner">The owner of the help window.</param>
        /// <param name="helpId">The id of the help page to show.</param>
        void ShowHelp(IViewModelBase owner, HelpId helpId);
    }
}
