/*
 * Carries two flags for the sign-in dialog view model; both are set once by the constructor and
 * the private setters are not used elsewhere in the class, so the values stay fixed.
 */
namespace CameraCompanion.SignIn.SolmeBex.Private
{
    /// <summary>
    /// Stuff to set the SignInDialogViewModel
    /// </summary>
    internal class SignInDialogViewModelParameters
    {
        public bool IsDeleting { get; private set; }

        public bool StoreAsRuntimeCredentials { get; private set; }

        public SignInDialogViewModelParameters(bool isDeleting, bool storeAsRuntimeCredentials)
        {
            this.IsDeleting = isDeleting;
            this.StoreAsRuntimeCredentials = storeAsRuntimeCredentials;
        }
    }
}
