/*
 * Turns a SecureString back into an ordinary string by marshaling it into unmanaged Unicode memory
 * and reading it from there.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Common.Security
{
    public static class SecureStringExtensions
    {
        public static string ToUnsecureString(this SecureString secureString)
        {
            var unmanagedString = IntPtr.Zero;

            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                // Runs even when reading fails, zeroing and freeing the unmanaged copy.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }
    }
}
