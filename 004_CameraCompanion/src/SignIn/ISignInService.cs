/*
 * Offers a synchronous sign-in that returns a success flag, and an awaitable sign-in, each hosted
 * by a view model.
 */
using System.Threading.Tasks;
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn
{
    interface ISignInService
    {       
        bool SignIn(IViewModelBase host, bool storeAsRuntimeCredentials = false, bool isDelete = false);

        Task SignInAsync(IViewModelBase host);
    }
}
