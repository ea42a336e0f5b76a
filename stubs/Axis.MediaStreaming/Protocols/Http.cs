// Stand-in for the maker's Axis.MediaStreaming library: plain HTTP/1.0 request and response heads.
namespace Axis.MediaStreaming.Protocols.Http
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    public class HttpResponse
    {
        public HttpResponse(int statusCode, string reasonPhrase)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
        }

        public int StatusCode { get; }

        public string ReasonPhrase { get; }

        public byte[] ToByteArray() =>
            Encoding.ASCII.GetBytes(string.Format(CultureInfo.InvariantCulture, "HTTP/1.0 {0} {1}\r\n\r\n", StatusCode, ReasonPhrase));
    }

    public class HttpRequest
    {
        public HttpRequest(string method, string requestUri, IDictionary<string, string> headers)
        {
            Method = method;
            RequestUri = requestUri;
            Headers = new Dictionary<string, string>(headers ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
        }

        public string Method { get; }

        /// <summary>The request target as sent, e.g. "/?mode=liveview&amp;connections=...".</summary>
        public string RequestUri { get; }

        public IDictionary<string, string> Headers { get; }

        /// <summary>Parses a request head ("GET /path HTTP/1.0" and header lines); throws FormatException when it is not one.</summary>
        public static HttpRequest Parse(string head)
        {
            var lines = head.Replace("\r\n", "\n").Split('\n');
            var requestLine = lines[0].Split(' ');
            if (requestLine.Length != 3 || !requestLine[2].StartsWith("HTTP/", StringComparison.Ordinal))
            {
                throw new FormatException("Not an HTTP request line: " + lines[0]);
            }

            var headers = new Dictionary<string, string>();
            for (var i = 1; i < lines.Length && lines[i].Length > 0; i++)
            {
                var colon = lines[i].IndexOf(':');
                if (colon <= 0)
                {
                    throw new FormatException("Not an HTTP header line: " + lines[i]);
                }

                headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
            }

            return new HttpRequest(requestLine[0], requestLine[1], headers);
        }
    }
}
