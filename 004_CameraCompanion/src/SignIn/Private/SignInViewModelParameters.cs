/*
 * Immutable bundle of the host view model and the deleting and runtime-storage flags, handed to
 * the sign-in view model's factory.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn.Private
{
    internal class SignInViewModelParameters
    {
        public SignInViewModelParameters(IViewModelBase hostViewModel, bool isDeleting, bool storeAsRuntimeCredentials)
        {
            HostViewModel = hostViewModel;
            IsDeleting = isDeleting;
            StoreAsRuntimeCredentials = storeAsRuntimeCredentials;
        }

        /// <summary>
        /// The host that Close later closes; it must be a dialog or window view model.
        /// </summary>
        public IViewModelBase HostViewModel { get; private set; }

        public bool IsDeleting { get; private set; }

        public bool StoreAsRuntimeCredentials { get; private set; }
    }
}
