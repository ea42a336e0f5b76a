// Stand-in for the maker's sign-in authority: the request tokens, verifiers and access tokens it hands
// out carry what they stand for (base64url) and a keyed hash of it, so the program's sign-in stand-in
// (OAuthService) and the sign-in page of the cloud stand-in (CloudStandIn, which compiles this file too)
// check each other's tokens without a shared list, also after a restart. Anything else is refused.
namespace Axis.Web.OAuth
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    internal static class SignInTokens
    {
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("sign-in stand-in, never a real account");

        /// <summary>A token of the kind ("request", "verifier", "access") carrying the lines given.</summary>
        public static string Issue(string kind, params string[] lines)
        {
            var text = string.Join("\n", lines);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_') + "." + Mac(kind, text);
        }

        /// <summary>The lines of a token of the kind that was issued here, else null.</summary>
        public static string[] Read(string kind, string token)
        {
            var parts = token?.Split('.');
            if (parts == null || parts.Length != 2)
            {
                return null;
            }

            try
            {
                var base64 = parts[0].Replace('-', '+').Replace('_', '/');
                var text = Encoding.UTF8.GetString(Convert.FromBase64String(base64.PadRight(base64.Length + ((4 - (base64.Length % 4)) % 4), '=')));
                return Mac(kind, text) == parts[1] ? text.Split('\n') : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static string Mac(string kind, string text)
        {
            using (var hmac = new HMACSHA256(Key))
            {
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(kind + "\n" + text))).Replace("-", string.Empty);
            }
        }
    }
}
