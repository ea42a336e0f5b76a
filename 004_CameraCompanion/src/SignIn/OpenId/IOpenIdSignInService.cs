/*
 * Contract for an awaitable OpenID sign-in, run against a host view model, returning no value.
 */
using System.Threading.Tasks;
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn.OpenId
{
    public interface IOpenIdSignInService
    {
        Task SignInAsync(IViewModelBase host);
    }
}
