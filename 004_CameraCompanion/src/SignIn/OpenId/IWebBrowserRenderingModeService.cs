/*
 * Declares a single call that sets web browser rendering to Internet Explorer 11 mode.
 */
namespace CameraCompanion.SignIn.OpenId
{
    public interface IWebBrowserRenderingModeService
    {
        void SetInternetExplorer11RenderingMode();
    }
}
