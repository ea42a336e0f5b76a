/*
 * Opens the sign-in UI in one of two forms. SignIn builds a dialog view model from the deleting
 * and runtime-storage flags, shows SignInDialog through the view service and returns true only
 * when the dialog result is true, so a null result and a false result both mean no sign-in.
 * SignInAsync shows SignInWindow with a new window view model from the provider and returns the
 * view service's task. Both require a non-null host.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn.SolmeBex.Private
{
    internal class SignInService : ISignInService
    {
        private readonly IViewService viewService;
        private readonly Func<ISignInWindowViewModel> signInWindowViewModelProvider;
        private readonly Func<SignInDialogViewModelParameters, ISignInDialogViewModel> signInDialogViewModelProvider;

        public SignInService(
            IViewService viewService,
            Func<SignInDialogViewModelParameters, ISignInDialogViewModel> signInDialogViewModelProvider,
            Func<ISignInWindowViewModel> signInWindowViewModelProvider)
        {
            this.viewService = viewService;
            this.signInDialogViewModelProvider = signInDialogViewModelProvider;
            this.signInWindowViewModelProvider = signInWindowViewModelProvider;
        }

        public bool SignIn(IViewModelBase host, bool storeAsRuntimeCredentials = false, bool isDelete = false)
        {
            Parameter.RequiresNotNull(host);

            ISignInDialogViewModel signInDialogViewModel = signInDialogViewModelProvider(
                new SignInDialogViewModelParameters(isDelete, storeAsRuntimeCredentials));

            bool? dialogResult = viewService.ShowDialog<SignInDialog>(host, signInDialogViewModel);

            return dialogResult.HasValue && dialogResult.Value;
        }

        public Task SignInAsync(IViewModelBase host)
        {
            Parameter.RequiresNotNull(host);

            return viewService.ShowAsync<SignInWindow>(host, signInWindowViewModelProvider());
        }
    }
}
