/*
 * Accepts an NTP server value only when it is non-blank and differs, by ordinal comparison, from
 * the default address constant.
 */
using System;

namespace Common.SystemServices
{
    internal class NtpValidator : INtpValidator
    {
        private const string DefaultNtpAddress = "0.0.0.0";

        public bool IsNtpServerValid(string ntpServerInUse) =>
            !string.IsNullOrWhiteSpace(ntpServerInUse) &&
            !String.Equals(ntpServerInUse, DefaultNtpAddress, StringComparison.Ordinal);
    }
}
