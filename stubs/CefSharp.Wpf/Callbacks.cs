// Stand-in for CefSharp's callbacks through which a request handler answers later: plain.
namespace CefSharp
{
    using System;

    public interface IRequestCallback : IDisposable
    {
        bool IsDisposed { get; }
    }

    public interface IAuthCallback : IDisposable
    {
        bool IsDisposed { get; }
    }

    public interface ISelectClientCertificateCallback : IDisposable
    {
        bool IsDisposed { get; }
    }
}
