/*
 * Dialog view model that hosts the embedded sign-in view model and ties it to a help topic.
 */
using System;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Common.Help;

namespace CameraCompanion.SignIn.Private
{
    internal class SignInDialogViewModel : HelpEnabledDialogViewModelBase, ISignInDialogViewModel
    {
        public SignInDialogViewModel(SignInDialogViewModelParameters parameters, Func<SignInViewModelParameters, ISignInViewModel> signInViewModelProvider, IHelpService helpService)
            : base(HelpId.SignInDialog, helpService)
        {
            // Passes itself as host, which the sign-in view model later uses to close this dialog,
            // and forwards the deleting and runtime-storage flags.
            SignInViewModel = signInViewModelProvider(new SignInViewModelParameters(this, parameters.IsDeleting, parameters.StoreAsRuntimeCredentials));
        }

        public ISignInViewModel SignInViewModel { get; private set; }
    }
}
