/*
 * Encrypts and decrypts strings with ProtectedData, the Windows Data Protection API, scoped to
 * either the current user account or the local machine. Text becomes UTF-16 bytes, is protected
 * and is returned as Base64; unprotecting reverses those steps. Both directions log a
 * CryptographicException and return null instead of throwing.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Axis.Core.Logging;

namespace CameraCompanion.Sites.Access.Password
{
    internal class StringProtector : IStringProtector
    {
        public string ProtectWithCurrentUser(string unprotectedText)
        {
            return ProtectString(unprotectedText, DataProtectionScope.CurrentUser);
        }

        public string ProtectWithLocalComputer(string unprotectedText)
        {
            return ProtectString(unprotectedText, DataProtectionScope.LocalMachine);
        }

        public string UnprotectWithCurrentUser(string protectedText)
        {
            return UnprotectString(protectedText, DataProtectionScope.CurrentUser);
        }

        public string UnprotectWithLocalComputer(string protectedText)
        {
            return UnprotectString(protectedText, DataProtectionScope.LocalMachine);
        }

        private static string UnprotectString(string protectedText, DataProtectionScope scope)
        {
            // Null or empty input gives null, not an empty string.
            if (string.IsNullOrEmpty(protectedText))
            {
                return null;
            }
            try
            {
                // Input that is not valid Base64 throws FormatException, which is not caught here.
                var base64Decoded = Convert.FromBase64String(protectedText);
                // Data protected with CurrentUser scope does not unprotect under a different
                // Windows user account; that failure lands in the catch below.
                var unprotected = ProtectedData.Unprotect(base64Decoded, null, scope);
                return Encoding.Unicode.GetString(unprotected);
            }
            catch (CryptographicException ex)
            {
                Log.Error("Could not unprotect string {0}", ex);
                return null;
            }
        }

        private static string ProtectString(string unprotectedText, DataProtectionScope scope)
        {
            // Only null short-circuits; an empty string is still passed to ProtectedData.
            if (unprotectedText == null)
            {
                return null;
            }
            try
            {
                // Encoding.Unicode is UTF-16 little-endian and must match the decoding in
                // UnprotectString.
                var unprotectedBytes = Encoding.Unicode.GetBytes(unprotectedText);
                var protectedBytes = ProtectedData.Protect(unprotectedBytes, null, scope);
                return Convert.ToBase64String(protectedBytes);
            }
            catch (CryptographicException ex)
            {
                Log.Error("Could not protect string {0}", ex);
                return null;
            }
        }
    }
}
