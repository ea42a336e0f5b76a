/*
 * Request handler for the embedded browser that mostly leaves browser behaviour at its defaults
 * and publishes two event streams. Every resource redirect is pushed to Redirect with the request
 * URL and response headers. Every finished resource load is pushed to LoadCompleted with its URL
 * and status. Where a handler receives a callback it does not use, it disposes that callback
 * before returning.
 */
using System;
using System.Reactive.Subjects;
using System.Security.Cryptography.X509Certificates;
using CefSharp;

namespace CameraCompanion.SignIn.OpenId.Web.Private.Handlers
{
    internal class CustomRequestHandler : ICustomRequestHandler
    {
        private readonly Subject<RedirectData> redirectSubject = new Subject<RedirectData>();
        private readonly Subject<LoadCompletedData> loadCompletedSubject = new Subject<LoadCompletedData>();

        public IObservable<RedirectData> Redirect => redirectSubject;

        public IObservable<LoadCompletedData> LoadCompleted => loadCompletedSubject;

        public bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool isRedirect)
        {
            // Returning false lets the navigation proceed.
            return false;
        }

        public bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            // Returning false leaves opening in a new tab or window to the browser's default
            // handling.
            return false;
        }

        public bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            // Returning false with the callback disposed cancels the request, so a page with a
            // certificate error does not load.
            if (!callback.IsDisposed)
            {
                callback.Dispose();
            }

            return false;
        }

        public void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath)
        {
        }

        public CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            // Continue lets the load go ahead at once; the callback is not needed for deferral, so
            // it is disposed.
            if (!callback.IsDisposed)
            {
                callback.Dispose();
            }

            return CefReturnValue.Continue;
        }

        public bool GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, IFrame frame, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            // Returning false supplies no credentials, so the authentication request is cancelled.
            return false;
        }

        public bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates,
            ISelectClientCertificateCallback callback)
        {
            if (!callback.IsDisposed)
            {
                callback.Dispose();
            }

            return false;
        }

        public void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
        {
        }

        public bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
        {
            // Returning false denies the storage quota request immediately.
            if (!callback.IsDisposed)
            {
                callback.Dispose();
            }

            return false;
        }

        public void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
        {
            // This fires for every redirected resource, not only top-level navigation; the session
            // service filters by URL. newUrl is left unchanged, so the redirect continues as sent.
            redirectSubject.OnNext(new RedirectData(request.Url, response.ResponseHeaders));
        }

        public bool OnProtocolExecution(IWebBrowser browserControl, IBrowser browser, string url)
        {
            return false;
        }

        public void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public bool OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            // Returning false lets the response be used as received.
            return false;
        }

        public IResponseFilter GetResourceResponseFilter(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            // Null means response bodies pass through unfiltered.
            return null;
        }

        public void OnResourceLoadComplete(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
            // This fires once per resource, so subscribers see many events for a single page.
            loadCompletedSubject.OnNext(new LoadCompletedData(request.Url, status));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the two managed subjects are released; the disposing flag false path does
            // nothing.
            if (disposing)
            {
                redirectSubject.Dispose();
                loadCompletedSubject.Dispose();
            }
        }
    }
}
