/*
 * Builds a new clock drift settings object that keeps the first three values of the given one and
 * sets the last to TimeSpan.MaxValue, the largest possible span.
 */
using System;
using Axis.MediaStreaming.RtspClient;

namespace CameraCompanion.Common.MediaStreamingExtensions
{
    public static class ClockDriftSettingsExtensions
    {
        public static ClockDriftSettings WithoutDriftValidation(this ClockDriftSettings clockDriftSettings)
            => new ClockDriftSettings(
                    clockDriftSettings.CompensationThreshold,
                    clockDriftSettings.Tolerance,
                    clockDriftSettings.SmoothingFactor,
                    TimeSpan.MaxValue);
    }
}
