/*
 * Pulls the oauth_verifier query parameter out of a navigated address. When that parameter is
 * absent, the collection indexer yields null, so the result reports failure.
 */
using Axis.Web;
using System;
using System.Collections.Specialized;

namespace CameraCompanion.SignIn.SolmeBex.Private
{
	internal class VerifierParser : IVerifierParser
	{
		private const String OAuthVerifier = "oauth_verifier";
		private readonly IUrlService urlService;

		public VerifierParser(IUrlService urlService)
		{
			this.urlService = urlService;
		}

		public VerificationResult Parse(Uri uri)
		{
			NameValueCollection parameters = urlService.ParseQueryString(uri.ToString());
			return new VerificationResult(parameters[OAuthVerifier]);
		}
	}
}
