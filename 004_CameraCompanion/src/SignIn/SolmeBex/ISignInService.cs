/*
 * Declares sign-in hosted by a view model, either synchronously with a bool result and two
 * default-off flags, or async.
 */
using Axis.UI.Mvvm;
using System.Threading.Tasks;

namespace CameraCompanion.SignIn.SolmeBex {
    internal interface ISignInService {
        bool SignIn(IViewModelBase host, bool storeAsRuntimeCredentials = false, bool isDelete = false);
        Task SignInAsync(IViewModelBase host);
    }
}
