/*
 * Carries the host view model and the deleting and runtime-storage flags into SignInViewModel. The
 * values are set only by the constructor.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn.SolmeBex.Private
{
    internal class SignInViewModelParameters
    {
        public SignInViewModelParameters(IViewModelBase hostViewModel, bool isDeleting, bool storeAsRuntimeCredentials)
        {
            HostViewModel = hostViewModel;
            IsDeleting = isDeleting;
            StoreAsRuntimeCredentials = storeAsRuntimeCredentials;
        }

        public IViewModelBase HostViewModel { get; private set; }

        public bool IsDeleting { get; private set; }

        public bool StoreAsRuntimeCredentials { get; private set; }
    }
}
