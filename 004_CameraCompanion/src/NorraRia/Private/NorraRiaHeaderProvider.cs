/*
 * Supplies the session id request header from the current OpenID session, or no header at all when
 * the session id is null or empty.
 */
using System.Collections.Generic;
using NorraRia;
using CameraCompanion.SignIn.OpenId;

namespace CameraCompanion.NorraRia.Private
{
	internal class NorraRiaHeaderProvider : ISessionIdHeaderProvider
	{
		private const string SessionIdIdentifier = "x-session-id";

		private readonly IOpenIdSessionService openIdSessionService;

		private static readonly KeyValuePair<string, string>? NoSessionId = null;

		public NorraRiaHeaderProvider(IOpenIdSessionService openIdSessionService)
		{
			this.openIdSessionService = openIdSessionService;
		}

		public KeyValuePair<string, string>? GetHeader()
		{
			string sessionId = openIdSessionService.GetSessionId();
			if (string.IsNullOrEmpty(sessionId))
			{
				// A null nullable pair, rather than a pair with an empty value, signals that there
				// is no header.
				return NoSessionId;
			}

			return new KeyValuePair<string, string>(SessionIdIdentifier, sessionId);
		}
	}
}
