/*
 * Holds the session id in memory for the single shared instance, filled from browser redirects.
 * StoreSessionId accepts only redirects whose URL contains the OIDC callback path and whose
 * Set-Cookie header starts with the session cookie name. From that header it keeps the text
 * between the first '=' or ';' and the next one.
 */
using Axis.Core.Contracts;
using CameraCompanion.SignIn.OpenId.Web;
using Axis.Core.DependencyInjection;
using System;

namespace CameraCompanion.SignIn.OpenId.Private
{
    [SingleInstance]
    internal class OpenIdSessionService : IOpenIdSessionService, IOpenIdStoreSessionInMemoryService
    {
        private const string SessionIdCallbackIdentifier = "/oidc/callback";
        private const string SetCookieKey = "Set-Cookie";
        private const string SessionIdIdentifier = "session-id";
        private string storedSessionId = string.Empty;

        public string GetSessionId()
        {
            return storedSessionId;
        }

        public bool StoreSessionId(RedirectData redirectData)
        {
            redirectData.RequiresNotNull();

            var address = redirectData.RequestUrl;

            if (string.IsNullOrEmpty(address) || !address.Contains(SessionIdCallbackIdentifier))
            {
                return false;
            }

            var sessionCookie = redirectData.ResponseHeaders[SetCookieKey];

            if (string.IsNullOrEmpty(sessionCookie) || !sessionCookie.StartsWith(SessionIdIdentifier, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // The stored id is the out target, so a failed parse overwrites it with an empty
            // string. Example: "session-id=abc123; Path=/" splits into "session-id", "abc123", "
            // Path", "/", and "abc123" is stored.
            return TryParseSessionId(sessionCookie, out storedSessionId);
        }

        private static bool TryParseSessionId(string cookieValue, out string sessionId)
        {
            sessionId = string.Empty;
            var splitString = cookieValue.Split(new[] { '=', ';' });

            if (splitString.Length >= 2)
            {
                sessionId = splitString[1];
                return true;
            }

            return false;
        }
    }
}
