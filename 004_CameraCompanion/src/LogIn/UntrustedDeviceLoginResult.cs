/*
 * Represents a login refused because the device was untrusted: it keeps the serial number and
 * always reports the Unknown access level.
 */
using Axis.Core.Contracts;
using CameraCompanion.Sites.Access.User;
using System;

namespace CameraCompanion.LogIn
{
    public class UntrustedDeviceLoginResult : DeviceLogInResultBase
    {
        public override string TrackName { get; } = "Untrusted device";
        public UntrustedDeviceLoginResult(string serialNumber)
            : base(UserAccessLevel.Unknown)
        {
            serialNumber.RequiresNotNullOrWhiteSpace(nameof(serialNumber));
            SerialNumber = serialNumber;
        }

        /// <summary>
        /// Private, unlike in the sibling result types, so the serial number is seen only through
        /// ToString.
        /// </summary>
        private string SerialNumber { get; }
        public override string ToString()
        {
            return FormattableString.Invariant($"Result is untrusted certificate for {SerialNumber}, access level: {UserAccessLevel}");
        }
    }
}
