/*
 * Exception thrown when the browser rendering-mode registry key cannot be opened or created.
 */
using System;

namespace CameraCompanion.SignIn.OpenId.Private
{
    internal class WebBrowserRenderingModeException : Exception
    {
        public WebBrowserRenderingModeException(string message)
            : base(message)
        {
        }
    }
}
