/*
 * Base for window view models that answer a help request by logging the help id and passing this
 * view model and the id from the constructor to the help service.
 */
using Axis.Core.Logging;
using Axis.UI.Mvvm;

namespace Common.Help
{
    public abstract class HelpEnabledWindowViewModelBase : ExtendedWindowViewModelBase
    {
        private readonly HelpId helpId;
        private readonly IHelpService helpService;

        protected HelpEnabledWindowViewModelBase(HelpId helpId, IHelpService helpService)
        {
            this.helpService = helpService;
            this.helpId = helpId;
        }

        protected override void ShowHelp()
        {
            Log.Info("ControlEvent - show help id: {0}", helpId);
            helpService.ShowHelp(this, helpId);
        }
    }
}
