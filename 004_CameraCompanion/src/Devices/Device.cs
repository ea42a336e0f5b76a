using System;
using System.Net;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices
{
    /// <summary>
    /// A device of the site (camera, recorder or door station) as the program knows it: its serial
    /// number, which is its identity, and the credentials used to reach it.
    /// </summary>
    public class Device : IEquatable<Device>
    {
        public Device(string serialNumber, NetworkCredential credentials)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            SerialNumber = serialNumber;
            Credentials = credentials;
        }

        public string SerialNumber { get; }

        public NetworkCredential Credentials { get; }

        public bool Equals(Device other)
            => other is not null && string.Equals(SerialNumber, other.SerialNumber, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as Device);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(SerialNumber);

        public override string ToString() => SerialNumber;
    }
}
