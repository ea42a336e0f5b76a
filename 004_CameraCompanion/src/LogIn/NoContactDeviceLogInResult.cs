/*
 * Represents a login that could not reach the device: it keeps the serial number and always
 * reports the Unknown access level.
 */
using Axis.Core.Contracts;
using CameraCompanion.Sites.Access.User;
using System;

namespace CameraCompanion.LogIn
{
    public class NoContactDeviceLogInResult : DeviceLogInResultBase
    {
        public override string TrackName { get; } = "No contact";
        public NoContactDeviceLogInResult(string serialNumber)
            : base(UserAccessLevel.Unknown)
        {
            serialNumber.RequiresNotNullOrWhiteSpace(nameof(serialNumber));
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; }
        public override string ToString()
        {
            // Invariant formatting keeps the text, including the access level name, the same
            // whatever the current culture.
            return FormattableString.Invariant($"Result is no contact for {SerialNumber}, access level: {UserAccessLevel}");
        }
    }
}
