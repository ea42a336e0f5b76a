namespace Common.Help.Private
{
    using Axis.UI.Controls.HelpViewer;

    /// <summary>
    /// Interface for a service that launches the help viewer.
    /// </summary>
    internal interface IHelpLauncherService
    {
        /// <summary>
        /// Shows the help viewer with the given parameters.
        /// </summary>
        /// <param name="parameters">The parameters of the help dialog.</param>
        void ShowHelp(HelpDialogParameters parameters);
    }
}
