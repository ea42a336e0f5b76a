/*
 * Extends the CefSharp request handler so that redirect and load-completed events reach
 * subscribers as observable streams.
 */
using System;
using CefSharp;

namespace CameraCompanion.SignIn.OpenId.Web
{
    public interface ICustomRequestHandler : IRequestHandler
    {
        IObservable<RedirectData> Redirect { get; }
        IObservable<LoadCompletedData> LoadCompleted { get; }
    }
}
