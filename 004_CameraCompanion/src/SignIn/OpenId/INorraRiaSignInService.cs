/*
 * Async sign-in contract tied to an owner view model, returning a boolean outcome.
 */
using System.Threading.Tasks;
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn.OpenId
{
    public interface INorraRiaSignInService
    {
        Task<bool> SignInIfNeededAsync(IViewModelBase owner);
    }
}
