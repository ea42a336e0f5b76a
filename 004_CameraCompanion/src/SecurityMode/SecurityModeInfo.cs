/*
 * Immutable description of a device's HTTP and HTTPS ports and its allowed security modes, from
 * which the mode and port to connect with are derived.
 */
using Axis.Core;
using Axis.Vapix;

namespace CameraCompanion.SecurityMode
{
    public class SecurityModeInfo
    {
        public SecurityModeInfo(uint httpPort, uint httpsPort, SecurityModePolicies securityModePolicies)
        {
            HttpPort = httpPort;
            HttpsPort = httpsPort;
            Policies = securityModePolicies;
        }

        public uint HttpPort { get; }
        public uint HttpsPort { get; }

        public uint Port => SecurityMode == VapixSecurityMode.HTTPS
            ? HttpsPort
            : HttpPort;

        public SecurityModePolicies Policies { get; }

        /// <summary>
        /// HTTPS wins whenever its flag is set, so Http|Https yields HTTPS, and Port then returns
        /// HttpsPort.
        /// </summary>
        public VapixSecurityMode SecurityMode => Policies.HasFlag(SecurityModePolicies.Https)
            ? VapixSecurityMode.HTTPS
            : VapixSecurityMode.HTTP;

        /// <summary>
        /// Arguments left at their default fall back through Or to the current values, and the
        /// HTTPS port is always carried over unchanged.
        /// </summary>
        public SecurityModeInfo With(With<uint> httpPort = default(With<uint>), With<SecurityModePolicies> securityModePolicies = default(With<SecurityModePolicies>))
        {
            return new SecurityModeInfo(
                httpPort: httpPort.Or(HttpPort),
                httpsPort: HttpsPort,
                securityModePolicies: securityModePolicies.Or(Policies)
                );
        }
    }
}
