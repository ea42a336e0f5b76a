// Stand-in for CefSharp's global Cef class (the embedded Chromium browser): plain, no browser
// process is started, so shutting down has nothing to end.
namespace CefSharp
{
    public static class Cef
    {
        public static void Shutdown()
        {
        }
    }
}
