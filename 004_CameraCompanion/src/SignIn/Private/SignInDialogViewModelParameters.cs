/*
 * Immutable pair of flags handed to the sign-in dialog view model: whether it is deleting, and
 * whether to store runtime credentials.
 */
namespace CameraCompanion.SignIn.Private
{
    internal class SignInDialogViewModelParameters
    {
        public SignInDialogViewModelParameters(bool isDeleting, bool storeAsRuntimeCredentials)
        {
            IsDeleting = isDeleting;
            StoreAsRuntimeCredentials = storeAsRuntimeCredentials;
        }

        public bool IsDeleting { get; private set; }
        public bool StoreAsRuntimeCredentials { get; private set; }
    }
}
