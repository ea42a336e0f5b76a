/*
 * Declares signing in, when needed, on behalf of an owner view model.
 */
using Axis.UI.Mvvm;
using System.Threading.Tasks;

namespace CameraCompanion.SignIn.SolmeBex {
    internal interface IInitializeSignInService {
        Task SignInIfNeededAsync(IViewModelBase owner);
    }
}
