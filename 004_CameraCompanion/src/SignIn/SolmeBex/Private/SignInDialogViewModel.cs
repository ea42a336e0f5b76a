/*
 * View model of the sign-in dialog. It builds the inner sign-in view model through the provider,
 * passing itself as the host together with the deleting and runtime-storage flags from the dialog
 * parameters, and ties help to the dialog's help id.
 */
using System;
using Common.Help;
using Axis.Core.Contracts;

namespace CameraCompanion.SignIn.SolmeBex.Private
{
    internal class SignInDialogViewModel : HelpEnabledDialogViewModelBase, ISignInDialogViewModel
    {
        public SignInDialogViewModel(
            SignInDialogViewModelParameters parameters,
            Func<SignInViewModelParameters, ISignInViewModel> signInViewModelProvider,
            IHelpService helpService)
            : base(HelpId.SignInDialog, helpService)
        {
            SignInViewModel = signInViewModelProvider(new SignInViewModelParameters(
                this,
                parameters.IsDeleting,
                parameters.StoreAsRuntimeCredentials));
        }

        public ISignInViewModel SignInViewModel { get; }
    }
}
