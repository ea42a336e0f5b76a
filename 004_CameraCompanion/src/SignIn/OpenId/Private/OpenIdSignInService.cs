/*
 * Shows the sign-in window for a host view model, creating a fresh dialog view model from the
 * factory on each call. It returns the view service's task, which the sign-in flow awaits before
 * checking the session.
 */
using System;
using System.Threading.Tasks;
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn.OpenId.Private
{
    internal class OpenIdSignInService : IOpenIdSignInService
    {
        private readonly IViewService viewService;
        private readonly Func<IOpenIdSignInViewModel> openIdSignInDialogViewModelProvider;

        public OpenIdSignInService(IViewService viewService, Func<IOpenIdSignInViewModel> openIdSignInDialogViewModelProvider)
        {
            this.viewService = viewService;
            this.openIdSignInDialogViewModelProvider = openIdSignInDialogViewModelProvider;
        }

        public Task SignInAsync(IViewModelBase host)
        {
            var viewModel = openIdSignInDialogViewModelProvider();
            return viewService.ShowAsync<OpenIdSignInWindow>(host, viewModel);
        }
    }
}
