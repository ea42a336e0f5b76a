/*
 * Wraps a device serial number of 12 hexadecimal characters in a value type whose default instance
 * reads as twelve zeros. The constructor rejects anything IsValidSerialNumber refuses. Equality,
 * hashing and the string conversion all go through ToString, which upper-cases, so "abcdef012345"
 * and "ABCDEF012345" compare equal.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices
{
    public struct DeviceSerialNumber
    {
        public static readonly DeviceSerialNumber Empty = default(DeviceSerialNumber);

        private static readonly Regex OnlyHexadecimalCharactersRegex = new Regex("^[a-fA-F0-9]+$");

        private const string EmptySerialsNumber = "000000000000";
        private const int SerialNumberLength = 12;

        private readonly string serialNumber;

        public DeviceSerialNumber(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            Parameter.Requires(IsValidSerialNumber(serialNumber));

            this.serialNumber = serialNumber;
        }

        /// <summary>
        /// True both for the default struct and for a constructed all-zero serial, because both
        /// produce the same text.
        /// </summary>
        public bool IsEmpty => ToString() == EmptySerialsNumber;

        public static implicit operator string(DeviceSerialNumber deviceSerialNumber)
        {
            return deviceSerialNumber.ToString();
        }

        public static bool operator ==(DeviceSerialNumber first, DeviceSerialNumber second)
        {
            return first.ToString() == second.ToString();
        }

        public static bool operator !=(DeviceSerialNumber first, DeviceSerialNumber second)
        {
            return !(first == second);
        }

        public override bool Equals(object obj)
        {
            // Compares against the argument's ToString, so a plain string holding the same
            // upper-case text also counts as equal.
            return ToString() == obj.ToString();
        }

        public override int GetHashCode()
        {
            // The hash is built from the first four UTF-8 bytes of the upper-cased text. ToString
            // yields twelve ASCII characters here, so those four bytes exist.
            return BitConverter.ToInt32(Encoding.UTF8.GetBytes(ToString()), 0);
        }

        public static bool IsValidSerialNumber(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));

            return serialNumber.Length == SerialNumberLength && IsOnlyHexadecimalCharacters(serialNumber);
        }

        public override string ToString()
        {
            // A default struct has a null field, so it falls back to the all-zero text.
            return serialNumber?.ToUpperInvariant() ?? EmptySerialsNumber;
        }

        private static bool IsOnlyHexadecimalCharacters(string cameraSerialNumber)
        {
            return OnlyHexadecimalCharactersRegex.IsMatch(cameraSerialNumber);
        }
    }
}
