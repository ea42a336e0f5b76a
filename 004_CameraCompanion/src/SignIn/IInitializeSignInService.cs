/*
 * Declares one awaitable step that signs in on behalf of an owning view model when sign-in is
 * needed.
 */
using System.Threading.Tasks;
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn
{
    interface IInitializeSignInService
    {        
        Task SignInIfNeededAsync(IViewModelBase owner);
    }
}
