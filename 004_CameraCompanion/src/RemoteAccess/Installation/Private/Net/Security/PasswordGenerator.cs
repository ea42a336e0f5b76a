using System;
using System.Security.Cryptography;

namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security
{
    /// <summary>
    /// Makes a new random password and salt for each device set up.
    /// </summary>
    internal class PasswordGenerator : IPasswordGenerator
    {
        public RemotePassword GeneratePassword() => new RemotePassword(Random(24), Random(16));

        private static string Random(int length)
        {
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }

            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
