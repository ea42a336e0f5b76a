namespace Common.Help
{
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;

    /// <summary>
    /// Base ViewModel class for all DialogViewModels with onscreen help.
    /// </summary>
    public abstract class HelpEnabledDialogViewModelBase : ExtendedDialogViewModelBase
    {
        /// <summary>
        /// Stored without a null check; a null service only fails when help is first requested.
        /// </summary>
        private readonly IHelpService helpService;
        private readonly HelpId helpId;

        /// <summary>
        /// Constructor for HelpEnabledDialogViewModelBase.
        /// </summary>
        /// <param name="helpId">Pre-defined help id.</param>
        /// <param name="helpService">Show help service.</param>
        protected HelpEnabledDialogViewModelBase(HelpId helpId, IHelpService helpService)
        {
            this.helpService = helpService;
            this.helpId = helpId;
        }

        /// <inheritdoc />
        protected override void ShowHelp()
        {
            Log.Info("ControlEvent - show help id: {0}", this.helpId);
            // The id given to the constructor is fixed for the lifetime of this view model, so
            // every help request from this dialog opens the same page.
            this.helpService.ShowHelp(this, this.helpId);
        }
    }
}
