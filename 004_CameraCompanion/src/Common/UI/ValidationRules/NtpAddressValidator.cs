using System;
using System.Linq;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Common.UI.ValidationRules
{
    internal class NtpAddressValidator : IValidationRule
    {
        private const char PortSeparator = ':';

        private const string AddressPrefix = "http://";

        public string ErrorMessage => Resources.AddCamera_InvalidAddress;

        public bool Validate(object value)
        {
            var stringValue = value as string;
            if (string.IsNullOrWhiteSpace(stringValue))
            {
                return false;
            }
            return IsValidHostName(stringValue);
        }

        private static bool IsValidHostName(string hostName)
        {
            if (hostName.StartsWith(AddressPrefix, StringComparison.OrdinalIgnoreCase))
            {
                hostName = hostName.Substring(AddressPrefix.Length);
            }
            var hostParts = hostName.Split(PortSeparator);
            if (hostParts.Length > 2)
            {
                return false;
            }
            if (hostParts.Length == 2)
            {
                // A single trailing colon, as in "ntp.example:", is dropped and the shorter text
                // revalidated, so an empty port is accepted.
                if (hostName.EndsWith(PortSeparator.ToString(), StringComparison.Ordinal))
                {
                    return IsValidHostName(hostName.Substring(0, hostName.Length - 1));
                }
            }
            if (!ValidateAddress(hostParts[0]))
            {
                return false;
            }
            if (hostParts.Length == 2 && !ValidatePort(hostParts[1]))
            {
                return false;
            }
            return true;
        }

        private static bool ValidateAddress(string address)
        {
            var hostNameType = Uri.CheckHostName(address);

            if (hostNameType != UriHostNameType.Basic && hostNameType != UriHostNameType.Unknown)
            {
                if (address.Any(c => !char.IsDigit(c)) && address.Length <= 254 && address.Length != 1
                    && !address.EndsWith("-", StringComparison.Ordinal) && !address.EndsWith(".", StringComparison.Ordinal))
                {
                    return !"0.0.0.0".Equals(address);
                }
            }

            return false;
        }

        private static bool ValidatePort(string port)
        {
            // The port must parse as an int from 0 to 65535, so "ntp:123" passes and "ntp:70000"
            // fails.
            return int.TryParse(port, out int portAsInt) && portAsInt >= 0 && portAsInt <= 0xFFFF;
        }
    }
}
