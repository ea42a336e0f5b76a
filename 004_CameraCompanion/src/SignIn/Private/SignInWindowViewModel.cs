/*
 * Window view model that creates the embedded sign-in view model through an injected factory and
 * opens the private sign-in help topic.
 */
using System;
using Common.Help;
using CameraCompanion.Properties;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.UI.Wpf.Constants;
using Axis.UI.Wpf.Resources.Strings;

namespace CameraCompanion.SignIn.Private
{
    internal class SignInWindowViewModel : ExtendedWindowViewModelBase, ISignInWindowViewModel
    {
        private readonly IHelpService helpService;

        public SignInWindowViewModel(Func<SignInViewModelParameters, ISignInViewModel> signInViewModelProvider, IHelpService helpService)
        {
            this.helpService = helpService;

            // The factory receives this window model together with two false flags, and its result
            // is kept for the view to bind to.
            SignInViewModel = signInViewModelProvider(new SignInViewModelParameters(this, false, false));
        }

        public ISignInViewModel SignInViewModel { get; private set; }

        protected override void ShowHelp()
        {
            // The help id is logged before the help service opens the topic for this window.
            Log.Info("ControlEvent - show help id: {0}", HelpId.SIGN_IN_PRIVATE);

            helpService.ShowHelp(this, HelpId.SIGN_IN_PRIVATE);
        }
    }
}
