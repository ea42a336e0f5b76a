/*
 * Turns a security mode flag set into the text value that is written to a device's group policy
 * parameters.
 */
using System.ComponentModel;
using Axis.Core.Contracts;

namespace CameraCompanion.SecurityMode.Extensions
{
    public static class SecurityModeExtensions
    {
        private const string HttpAndHttps = "both";

        public static string ToSecurityMode(this SecurityModePolicies policies)
        {
            switch (policies)
            {
                case SecurityModePolicies.Http:
                    return "http";
                case SecurityModePolicies.Https:
                    return "https";
                // Both flags together map to the shared "both" value; no flags, or any other
                // combination, falls to the default case and throws.
                case SecurityModePolicies.Http | SecurityModePolicies.Https:
                    return HttpAndHttps;
                default:
                    throw new InvalidEnumArgumentException(policies.ToString());
            }
        }
    }
}
