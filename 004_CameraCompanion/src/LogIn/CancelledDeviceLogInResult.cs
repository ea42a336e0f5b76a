/*
 * Represents a cancelled device login: it keeps the serial number it was given and always reports
 * the Unknown access level, which cannot change after construction.
 */
using Axis.Core.Contracts;
using CameraCompanion.Sites.Access.User;
using System;

namespace CameraCompanion.LogIn
{
    public class CancelledDeviceLogInResult : DeviceLogInResultBase
    {
        public override string TrackName { get; } = "Cancelled login";
        public CancelledDeviceLogInResult(string serialNumber)
            : base(UserAccessLevel.Unknown)
        {
            serialNumber.RequiresNotNullOrWhiteSpace(nameof(serialNumber));
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; }
        public override string ToString()
        {
            // Invariant formatting keeps the text the same whatever the current culture.
            return FormattableString.Invariant($"Result is cancelled for {SerialNumber}, access level: {UserAccessLevel}");
        }
    }
}
