// Stand-in for CefSharp's WPF browser control (the embedded Chromium renderer): plain, it shows the
// address it is given as text and loads nothing, so its request handler is never called.
namespace CefSharp.Wpf
{
    using System;
    using System.Windows.Controls;

    public class ChromiumWebBrowser : ContentControl, IWebBrowser, IDisposable
    {
        private string address;

        public string Address
        {
            get => address;
            set
            {
                address = value;
                Content = value;
            }
        }

        public IRequestHandler RequestHandler { get; set; }

        public IWebBrowser WebBrowser => this;

        public void Dispose()
        {
            RequestHandler = null;
        }
    }
}
