/*
 * Opens the sign-in UI in one of two forms. SignIn shows a modal SignInDialog built from the
 * dialog view model factory; SignInAsync shows a SignInWindow built from the window view model
 * factory and returns its task. Both require a non-null host view model.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn.Private
{
    internal class SignInService : ISignInService
    {
        private readonly IViewService viewService;
        private readonly Func<ISignInWindowViewModel> signInWindowViewModelProvider;
        private readonly Func<SignInDialogViewModelParameters, ISignInDialogViewModel> signInDialogViewModelProvider;

        public SignInService(IViewService viewService, Func<SignInDialogViewModelParameters, ISignInDialogViewModel> signInDialogViewModelProvider, Func<ISignInWindowViewModel> signInWindowViewModelProvider)
        {
            this.viewService = viewService;
            this.signInDialogViewModelProvider = signInDialogViewModelProvider;
            this.signInWindowViewModelProvider = signInWindowViewModelProvider;
        }

        /// <summary>
        /// Returns true only when the dialog result is true; false or null both give false. The two
        /// flags are passed in delete-first order to the dialog parameters.
        /// </summary>
        public bool SignIn(IViewModelBase host, bool storeAsRuntimeCredentials = false, bool isDelete = false)
        {
            Parameter.RequiresNotNull(host);

            var signInDialogViewModel = signInDialogViewModelProvider(new SignInDialogViewModelParameters(isDelete, storeAsRuntimeCredentials));

            var result = viewService.ShowDialog<SignInDialog>(host, signInDialogViewModel);

            return result == true;
        }

        public Task SignInAsync(IViewModelBase host)
        {
            Parameter.RequiresNotNull(host);

            var signInWindowViewModel = signInWindowViewModelProvider();

            // No result is read from the window; callers check the stored credentials afterwards.
            var signInTask = viewService.ShowAsync<SignInWindow>(host, signInWindowViewModel);

            return signInTask;
        }
    }
}
