/*
 * Pairs the address of a page with the HTTP status code the browser received when loading it.
 */
using System;
using System.Net;

namespace CameraCompanion.SignIn.Private
{
	internal class WebBrowserError
	{
		public WebBrowserError(Uri uri, HttpStatusCode statusCode)
		{
			Uri = uri;
			StatusCode = statusCode;
		}

		public Uri Uri { get; }

		public HttpStatusCode StatusCode { get; }
	}
}
