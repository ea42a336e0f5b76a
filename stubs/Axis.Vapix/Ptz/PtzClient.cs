// Stand-in for the maker's Axis.Vapix PTZ API (ptz.cgi) on the simulated devices. A device has pan/tilt when its
// parameter Properties.PTZ.PTZ is "yes", zoom when Properties.PTZ.Zoom is "yes"; the position is kept in the
// parameters PTZ.Position.S<n>.Pan/Tilt/Zoom, presets in PTZ.Preset.S<n>.P<i>.Name/Pan/Tilt/Zoom. Continuous moves
// are recorded as the current speeds (PTZ.Move.S<n>.PanSpeed/TiltSpeed/ZoomSpeed); a relative move is 10 degrees.
namespace Axis.Vapix.Ptz
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class PtzClient : IPtzClient
    {
        private const double Step = 10;

        public Task<PtzCapabilities> GetPtzCapabilitiesAsync(VapixVideoSource videoSource, CancellationToken ct = default)
        {
            var device = SimulatedDevices.Authorize(videoSource);
            return Task.FromResult(new PtzCapabilities(IsYes(device, "Properties.PTZ.PTZ"), IsYes(device, "Properties.PTZ.Zoom"), IsYes(device, "Properties.PTZ.Focus")));
        }

        public Task<PtzPosition> GetPtzPositionAsync(VapixVideoSource videoSource, CancellationToken ct = default)
        {
            var device = SimulatedDevices.Authorize(videoSource);
            var prefix = Prefix("Position", videoSource);
            var focus = device.GetParameter(prefix + "Focus");
            var autofocus = device.GetParameter(prefix + "Autofocus");
            return Task.FromResult(new PtzPosition(Read(device, prefix + "Pan"), Read(device, prefix + "Tilt"), (int)Read(device, prefix + "Zoom"))
            {
                Focus = focus == null ? (int?)null : (int)Read(device, prefix + "Focus"),
                Autofocus = autofocus == null ? (bool?)null : autofocus == "on" || autofocus == "yes",
            });
        }

        public Task CenterAsync(VapixVideoSource videoSource, PtzCenterCoordinates centerCoordinates, CancellationToken ct = default)
        {
            // The image is taken to span 60 by 34 degrees, so the point moves to the middle by that share of it.
            var position = GetPtzPositionAsync(videoSource, ct).Result;
            var pan = position.Pan + (centerCoordinates.X - (centerCoordinates.ImageWidth / 2.0)) / centerCoordinates.ImageWidth * 60;
            var tilt = position.Tilt - (centerCoordinates.Y - (centerCoordinates.ImageHeight / 2.0)) / centerCoordinates.ImageHeight * 34;
            SetPosition(RequirePanTilt(videoSource), videoSource, pan, tilt, position.Zoom);
            return Task.CompletedTask;
        }

        public Task MoveAsync(VapixVideoSource videoSource, PtzDirection direction, CancellationToken ct = default)
        {
            var device = RequirePanTilt(videoSource);
            var position = GetPtzPositionAsync(videoSource, ct).Result;
            var name = direction.ToString();
            var pan = direction == PtzDirection.Home ? 0 : position.Pan + (name.EndsWith("Left") ? -Step : name.EndsWith("Right") ? Step : 0);
            var tilt = direction == PtzDirection.Home ? 0 : position.Tilt + (name.StartsWith("Up") ? Step : name.StartsWith("Down") ? -Step : 0);
            SetPosition(device, videoSource, pan, tilt, direction == PtzDirection.Home ? 0 : position.Zoom);
            return Task.CompletedTask;
        }

        public Task ContinuousPanTiltMoveAsync(VapixVideoSource videoSource, int panSpeed, int tiltSpeed, CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();
            var device = RequirePanTilt(videoSource);
            var prefix = Prefix("Move", videoSource);
            device.SetParameter(prefix + "PanSpeed", panSpeed.ToString(CultureInfo.InvariantCulture));
            device.SetParameter(prefix + "TiltSpeed", tiltSpeed.ToString(CultureInfo.InvariantCulture));
            return Task.CompletedTask;
        }

        public Task ZoomAsync(VapixVideoSource videoSource, int steps, CancellationToken ct = default)
        {
            var device = RequireZoom(videoSource);
            var position = GetPtzPositionAsync(videoSource, ct).Result;
            SetPosition(device, videoSource, position.Pan, position.Tilt, Math.Max(1, Math.Min(9999, position.Zoom + steps)));
            return Task.CompletedTask;
        }

        public Task ContinuousZoomAsync(VapixVideoSource videoSource, int zoomSpeed, CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();
            RequireZoom(videoSource).SetParameter(Prefix("Move", videoSource) + "ZoomSpeed", zoomSpeed.ToString(CultureInfo.InvariantCulture));
            return Task.CompletedTask;
        }

        public Task<IList<string>> GetPresetNamesAsync(VapixVideoSource videoSource, CancellationToken ct = default)
        {
            var device = SimulatedDevices.Authorize(videoSource);
            IList<string> names = Presets(device, videoSource).Select(p => p.Value).ToList();
            return Task.FromResult(names);
        }

        public Task GotoPresetAsync(VapixVideoSource videoSource, string presetName, CancellationToken ct = default)
        {
            var device = RequirePanTilt(videoSource);
            var preset = Presets(device, videoSource).FirstOrDefault(p => p.Value == presetName);
            if (preset.Key == null)
            {
                throw new VapixProtocolException($"No preset named {presetName} on {videoSource}.");
            }

            GoTo(device, videoSource, preset.Key);
            return Task.CompletedTask;
        }

        public Task GotoPresetAsync(VapixVideoSource videoSource, int presetIndex, CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();
            var device = RequirePanTilt(videoSource);
            var presets = Presets(device, videoSource);
            if (presetIndex < 0 || presetIndex >= presets.Count)
            {
                throw new VapixProtocolException($"No preset number {presetIndex} on {videoSource}.");
            }

            GoTo(device, videoSource, presets[presetIndex].Key);
            return Task.CompletedTask;
        }

        public Task SendArgumentsAsync(VapixVideoSource videoSource, System.Collections.Specialized.NameValueCollection arguments, CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();
            var device = SimulatedDevices.Authorize(videoSource, UserGroup.Operator);
            foreach (string name in arguments)
            {
                // An absolute zoom lands in the position; other arguments are kept as the last value sent.
                var group = string.Equals(name, "zoom", StringComparison.OrdinalIgnoreCase) ? "Position" : "Argument";
                device.SetParameter(Prefix(group, videoSource) + (group == "Position" ? "Zoom" : name), arguments[name]);
            }

            return Task.CompletedTask;
        }

        private static void GoTo(SimulatedDevice device, VapixVideoSource videoSource, string presetPrefix)
            => SetPosition(device, videoSource, Read(device, presetPrefix + "Pan"), Read(device, presetPrefix + "Tilt"), (int)Read(device, presetPrefix + "Zoom"));

        /// <summary>Preset parameter prefix (ending in a dot) and name, in preset order.</summary>
        private static List<KeyValuePair<string, string>> Presets(SimulatedDevice device, VapixVideoSource videoSource)
        {
            var prefix = Prefix("Preset", videoSource);
            return device.GetParameters(new[] { prefix.TrimEnd('.') })
                .Where(p => p.Key.EndsWith(".Name", StringComparison.Ordinal))
                .Select(p => new KeyValuePair<string, string>(p.Key.Substring(0, p.Key.Length - "Name".Length), p.Value))
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .ToList();
        }

        private static SimulatedDevice RequirePanTilt(VapixVideoSource videoSource) => Require(videoSource, "Properties.PTZ.PTZ");

        private static SimulatedDevice RequireZoom(VapixVideoSource videoSource) => Require(videoSource, "Properties.PTZ.Zoom");

        private static SimulatedDevice Require(VapixVideoSource videoSource, string property)
        {
            var device = SimulatedDevices.Authorize(videoSource, UserGroup.Operator);
            if (!IsYes(device, property))
            {
                throw new VapixProtocolException($"{property} is not supported by {videoSource}.");
            }

            return device;
        }

        private static void SetPosition(SimulatedDevice device, VapixVideoSource videoSource, double pan, double tilt, int zoom)
        {
            var prefix = Prefix("Position", videoSource);
            device.SetParameter(prefix + "Pan", Math.Max(-180, Math.Min(180, pan)).ToString(CultureInfo.InvariantCulture));
            device.SetParameter(prefix + "Tilt", Math.Max(-90, Math.Min(90, tilt)).ToString(CultureInfo.InvariantCulture));
            device.SetParameter(prefix + "Zoom", zoom.ToString(CultureInfo.InvariantCulture));
        }

        private static string Prefix(string group, VapixVideoSource videoSource) => $"PTZ.{group}.S{videoSource.VideoSourceIndex}.";

        private static bool IsYes(SimulatedDevice device, string name) => string.Equals(device.GetParameter(name), "yes", StringComparison.OrdinalIgnoreCase);

        private static double Read(SimulatedDevice device, string name)
            => double.TryParse(device.GetParameter(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
    }
}
