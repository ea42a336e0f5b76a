namespace Common.Net
{
    /// <summary>
    /// Static class containing constants to be used for building URLs
    /// </summary>
    public static class UrlConstants
    {
        /// <summary>
        /// These are internal, so they are visible only within this assembly despite the public
        /// class.
        /// </summary>
        internal const string HttpProtocolPrefix = "http://";
        internal const string PortSeparator = ":";
        internal const string PathSeparator = "/";
        internal const string ParameterPrefix = "?";
        /// <summary>
        /// Separators join query parameters, for example "?a=1&amp;b=2".
        /// </summary>
        internal const string ParameterSeparator = "&";
        internal const string ParameterValueSeparator = "=";
    }
}
