// Stand-in for the maker's Axis.Vapix.Recordings API: answers recording lists from the simulated
// devices. A camera stores its own video on "SD_DISK"; a recorder stores every simulated camera's
// video on "<serial>:1". The recorded spans follow a fixed pattern per camera serial number and hour,
// so every search gives the same answer; the span running at the device's "now" is still recording.
namespace Axis.Vapix.Recordings
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.ActionRules;
    using Axis.Vapix.Simulation;

    public class RecordingClient : IRecordingClient
    {
        public const string CameraDiskId = "SD_DISK";

        public Task<IEnumerable<VapixRecording>> ListRecordingsAsync(VapixDevice device, SearchOptions options, CancellationToken ct)
        {
            var storing = SimulatedDevices.Authorize(device);
            options ??= new SearchOptions();
            var now = storing.UtcNow;
            var from = options.StartTime?.ToUniversalTime() ?? now.AddDays(-7);
            var to = options.EndTime?.ToUniversalTime() ?? now;
            IEnumerable<VapixRecording> recordings = StoredCameras(storing, options)
                .SelectMany(stored => Generate(storing, stored.Camera, stored.DiskId, from, to, now))
                .OrderBy(r => r.StartTime);
            if (options.Offset != null)
            {
                recordings = recordings.Skip(options.Offset.Value);
            }

            if (options.Limit != null)
            {
                recordings = recordings.Take(options.Limit.Value);
            }

            return Task.FromResult<IEnumerable<VapixRecording>>(recordings.ToList());
        }

        public Task<IEnumerable<VapixRecording>> ListActiveRecordingsAsync(VapixDevice device, CancellationToken ct)
        {
            var storing = SimulatedDevices.Authorize(device);
            var now = storing.UtcNow;
            var active = StoredCameras(storing, new SearchOptions())
                .SelectMany(stored => Generate(storing, stored.Camera, stored.DiskId, now.AddHours(-2), now, now))
                .Where(r => r.Status == RecordingStatus.Recording)
                .ToList();
            return Task.FromResult<IEnumerable<VapixRecording>>(active);
        }

        private static IEnumerable<(SimulatedDevice Camera, string DiskId)> StoredCameras(SimulatedDevice storing, SearchOptions options)
        {
            var stored = string.Equals(storing.ProductType, "Camera", StringComparison.OrdinalIgnoreCase)
                ? new[] { (storing, CameraDiskId) }
                : SimulatedDevices.All
                    .Where(d => string.Equals(d.ProductType, "Camera", StringComparison.OrdinalIgnoreCase))
                    .Select(d => (d, d.SerialNumber + ":1"))
                    .ToArray();
            return stored.Where(s =>
                (options.DiskId == null || !options.DiskId.Contains(":") || string.Equals(s.Item2, options.DiskId, StringComparison.OrdinalIgnoreCase))
                && (options.RecordingGroup == null || string.Equals(options.RecordingGroup, "storage_" + s.Item1.SerialNumber, StringComparison.OrdinalIgnoreCase)));
        }

        private static IEnumerable<VapixRecording> Generate(SimulatedDevice storing, SimulatedDevice camera, string diskId, DateTime from, DateTime to, DateTime now)
        {
            var seed = camera.SerialNumber.Aggregate(0, (sum, c) => (sum * 31 + c) & 0xFFFF);
            var eventId = RecordingRuleName(storing) ?? "ACC_Continuous";
            var resolution = (camera.GetParameter("Properties.Image.Resolution") ?? "1920x1080").Split(',')[0].Split('x');
            for (var day = from.Date.AddDays(-1); day <= to.Date; day = day.AddDays(1))
            {
                for (var hour = 0; hour < 24; hour++)
                {
                    if ((seed + hour + day.DayOfYear) % 4 == 3)
                    {
                        continue;
                    }

                    var start = day.AddHours(hour).AddMinutes((seed + hour * 7) % 20);
                    var stop = start.AddMinutes(15 + (seed + hour * 13) % 30);
                    if (start >= now || stop <= from || start >= to)
                    {
                        continue;
                    }

                    var ongoing = stop > now;
                    yield return new VapixRecording
                    {
                        RecordingId = start.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + "_" + camera.SerialNumber,
                        DiskId = diskId,
                        EventId = eventId,
                        StartTime = DateTime.SpecifyKind(start, DateTimeKind.Utc),
                        StartTimeLocal = DateTime.SpecifyKind(start, DateTimeKind.Utc),
                        StopTime = ongoing ? (DateTime?)null : DateTime.SpecifyKind(stop, DateTimeKind.Utc),
                        Status = ongoing ? RecordingStatus.Recording : RecordingStatus.Completed,
                        VideoInfo = new RecordingVideoInfo(
                            int.Parse(resolution[0], CultureInfo.InvariantCulture),
                            int.Parse(resolution[1], CultureInfo.InvariantCulture),
                            "25:1"),
                    };
                }
            }
        }

        /// <summary>The recordings carry the name of the first enabled recording rule on the storing device.</summary>
        private static string RecordingRuleName(SimulatedDevice storing)
            => SimulatedActionRules.Of(storing).Rules
                .FirstOrDefault(r => r.IsEnabled && r.Action != null && r.Action.IsRecording)?.Name;
    }
}
