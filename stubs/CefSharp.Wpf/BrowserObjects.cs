// Stand-in for CefSharp's browser, frame, request and response objects handed to a request handler: plain.
namespace CefSharp
{
    using System.Collections.Specialized;

    public interface IWebBrowser
    {
        bool Focus();
    }

    public interface IBrowser
    {
    }

    public interface IFrame
    {
    }

    public interface ISslInfo
    {
    }

    public interface IResponseFilter
    {
    }

    public interface IRequest
    {
        string Url { get; }
    }

    public interface IResponse
    {
        NameValueCollection ResponseHeaders { get; }
    }
}
