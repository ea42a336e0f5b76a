/*
 * Reads the track ID from a local-machine registry value and returns it only when it contains
 * GUID-shaped text, otherwise "invalid".
 */
using System;
using Common.OS;
using System.Text.RegularExpressions;

namespace Common.Telemetry.Private
{
    internal class TrackIdProvider : ITrackIdProvider
    {
        private const string ApplicationKeyName = @"SOFTWARE\Telvonex Communications\TELVONEX Companion";
        private const string TrackIdValueName = "TrackId";
        private readonly IRegistryReader registryReader;

        public TrackIdProvider(IRegistryReader registryReader)
        {
            this.registryReader = registryReader;
        }

        public string GetTrackId()
        {
            var value = registryReader.ReadLocalMachine(ApplicationKeyName, TrackIdValueName);
            // The null check must come first because IsValidFormat calls ToString on the value.
            if (value is null || !IsValidFormat(value))
            {
                return "invalid";
            }
            return value.ToString().FormatInvariant();
        }

        private static bool IsValidFormat(object value)
        {
            // The pattern is unanchored and lowercase-hex only, so any text containing such a GUID
            // passes and is returned whole.
            return Regex.IsMatch(value.ToString().FormatInvariant(), @"[0-9a-f]{8}[-]([0-9a-f]{4}[-]){3}[0-9a-f]{12}");
        }
    }
}
