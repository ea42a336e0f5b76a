// Stand-in for the maker's Axis.Vapix.Recordings API: what one simulated device has recorded. An enabled
// recording rule records from the time it is added until it is removed: a continuous rule one recording, a
// motion rule one recording per simulated motion (a minute every ten minutes, with the rule's buffers). A
// camera records its own video (of the source the rule names) on the rule's disk while that disk is mounted; a
// recorder records the camera the rule names on "<serial>:<source>". Formatting a disk deletes what is on it.
namespace Axis.Vapix.Recordings
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Axis.Vapix.ActionRules;
    using Axis.Vapix.ActionRules.Actions.V1;
    using Axis.Vapix.ActionRules.Actions.V2;
    using Axis.Vapix.Disks;
    using Axis.Vapix.Simulation;
    using Newtonsoft.Json;

    public class SimulatedRecordings
    {
        private static readonly TimeSpan MotionInterval = TimeSpan.FromMinutes(10);
        private static readonly TimeSpan MotionLength = TimeSpan.FromMinutes(1);

        [JsonProperty]
        private readonly List<Run> runs = new List<Run>();

        public static SimulatedRecordings Of(SimulatedDevice device) => device.Table(nameof(SimulatedRecordings), () => new SimulatedRecordings());

        /// <summary>The device took the rule at its time <paramref name="now"/>.</summary>
        public static void RuleAdded(SimulatedDevice device, ActionRule rule, DateTime now)
        {
            if (!rule.IsEnabled || rule.Action == null || !rule.Action.IsRecording)
            {
                return;
            }

            var (serial, diskId, source, pre, post) = Target(device, rule);
            var motion = IsMotion(rule);
            if (serial == null || (!motion && rule.StartEventDescription != null))
            {
                return;
            }

            var state = Of(device);
            lock (state.runs)
            {
                // The device keeps recording times in whole seconds.
                var start = new DateTime(now.Ticks - (now.Ticks % TimeSpan.TicksPerSecond), DateTimeKind.Utc);
                state.runs.Add(new Run { RuleId = rule.Id, Serial = serial, DiskId = diskId, Source = source, EventId = rule.Name, Motion = motion, Pre = pre, Post = post, Start = start });
            }
        }

        public static void RuleRemoved(SimulatedDevice device, ActionRule rule, DateTime now)
        {
            var state = Of(device);
            lock (state.runs)
            {
                foreach (var run in state.runs.Where(r => r.RuleId == rule.Id && r.Stop == null))
                {
                    run.Stop = now;
                }
            }
        }

        /// <summary>What is on the disk is gone; rules still running record anew from <paramref name="now"/>.</summary>
        public static void DiskFormatted(SimulatedDevice device, string diskId, DateTime now)
        {
            var state = Of(device);
            lock (state.runs)
            {
                foreach (var run in state.runs.Where(r => string.Equals(r.DiskId, diskId, StringComparison.OrdinalIgnoreCase)))
                {
                    run.DeletedBefore = run.Stop ?? now;
                }
            }
        }

        /// <summary>The recordings of the device that overlap the span, as the device lists them at <paramref name="now"/>.</summary>
        public IEnumerable<VapixRecording> List(DateTime from, DateTime to, DateTime now)
        {
            List<Run> copy;
            lock (runs)
            {
                copy = runs.ToList();
            }

            return copy.SelectMany(run => run.Spans(now))
                .Where(span => span.Start < to && (span.Stop ?? now) > from && span.Start < now)
                .Select(span => span.ToRecording(now))
                .OrderBy(r => r.StartTime)
                .ToList();
        }

        /// <summary>What the recordings that <paramref name="stored"/> picks take on their disk at <paramref name="now"/>, in KB: the video at 0.1 bit a pixel and frame.</summary>
        public long SizeInKB(Func<VapixRecording, bool> stored, DateTime now)
            => (long)List(DateTime.MinValue, now, now).Where(stored).Sum(r =>
            {
                var rate = r.VideoInfo.FrameRate.Split(':');
                var frames = ((r.StopTime ?? now) - r.StartTime.Value).TotalSeconds * double.Parse(rate[0], CultureInfo.InvariantCulture) / double.Parse(rate[1], CultureInfo.InvariantCulture);
                return r.VideoInfo.Width * r.VideoInfo.Height * frames * 0.1 / 8 / 1024;
            });

        private static bool IsMotion(ActionRule rule)
            => rule.ConditionDescriptions.Concat(new[] { rule.StartEventDescription }).Where(e => e != null)
                .Any(e => new[] { "Motion", "VMD", "PIR" }.Any(word => e.TopicFilter.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0));

        /// <summary>The camera recorded, where to, its source and the buffers; no camera when the device cannot record as the rule says.</summary>
        private static (string Serial, string DiskId, int Source, TimeSpan Pre, TimeSpan Post) Target(SimulatedDevice device, ActionRule rule)
        {
            string serial, storage = null, options = null;
            int source = 1, pre = 0, post = 0;
            switch (rule.Action)
            {
                case RecordToLocalStorage local:
                    (storage, options, pre, post) = (local.StorageId, local.StreamOptions, local.PreBuffer, local.PostBuffer);
                    break;
                case RecordToLocalStorageUnlimited unlimited:
                    (storage, options, pre, post) = (unlimited.StorageId, unlimited.StreamOptions, unlimited.PreBuffer, unlimited.PostBuffer);
                    break;
            }

            var parameters = (options ?? string.Empty).Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            if (rule.Action is RecordWithRecordingGroup group)
            {
                // Group ids name the camera: Quality_Serial_Index_Mode.
                var parts = (group.RecordingGroupId ?? string.Empty).Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                serial = parts.Length == 4 ? parts[1] : null;
                source = parts.Length == 4 && int.TryParse(parts[2], out var index) ? index + 1 : 1;
            }
            else
            {
                serial = parameters.TryGetValue("device", out var named) ? named : device.SerialNumber;
                source = parameters.TryGetValue("camera", out var camera) && int.TryParse(camera, out var number) ? number : 1;
            }

            if (string.Equals(device.ProductType, "Camera", StringComparison.OrdinalIgnoreCase) || string.Equals(device.ProductType, "DoorStation", StringComparison.OrdinalIgnoreCase))
            {
                var disk = SimulatedDisks.Of(device).FirstOrDefault(d => string.Equals(d.Id, storage, StringComparison.OrdinalIgnoreCase));
                return disk?.Status == DiskStatus.Mounted ? (device.SerialNumber, disk.Id, source, TimeSpan.FromMilliseconds(pre), TimeSpan.FromMilliseconds(post)) : default;
            }

            return (serial, serial + ":" + source.ToString(CultureInfo.InvariantCulture), source, TimeSpan.FromMilliseconds(pre), TimeSpan.FromMilliseconds(post));
        }

        private class Run
        {
            public string RuleId { get; set; }

            public string Serial { get; set; }

            public string DiskId { get; set; }

            /// <summary>The source recorded (1-based); a state file saved before the device kept it holds source 1's.</summary>
            public int Source { get; set; } = 1;

            public string EventId { get; set; }

            public bool Motion { get; set; }

            public TimeSpan Pre { get; set; }

            public TimeSpan Post { get; set; }

            public DateTime Start { get; set; }

            public DateTime? Stop { get; set; }

            public DateTime DeletedBefore { get; set; }

            public IEnumerable<Span> Spans(DateTime now)
            {
                if (!Motion)
                {
                    // A formatted disk holds what was recorded after the format.
                    var start = Start > DeletedBefore ? Start : DeletedBefore;
                    return Stop != null && Stop <= start ? new Span[0] : new[] { new Span(this, start, Stop) };
                }

                var spans = new List<Span>();
                for (var motion = Start + MotionInterval; motion < (Stop ?? now); motion += MotionInterval)
                {
                    var stop = motion + MotionLength + Post;
                    spans.Add(new Span(this, motion - Pre, Stop != null && Stop < stop ? Stop : stop));
                }

                return spans.Where(s => s.Start >= DeletedBefore);
            }
        }

        private class Span
        {
            private readonly Run run;

            public Span(Run run, DateTime start, DateTime? stop)
            {
                this.run = run;
                Start = start;
                Stop = stop;
            }

            public DateTime Start { get; }

            public DateTime? Stop { get; }

            public VapixRecording ToRecording(DateTime now)
            {
                var camera = SimulatedDevices.TryFindBySerialNumber(run.Serial);
                var resolution = (camera?.GetParameter("Properties.Image.Resolution") ?? "1920x1080").Split(',')[0].Split('x');
                var ongoing = Stop == null || Stop > now;
                return new VapixRecording
                {
                    RecordingId = Start.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + "_" + run.Serial + "_" + run.RuleId,
                    DiskId = run.DiskId,
                    Source = run.Source,
                    EventId = run.EventId,
                    StartTime = DateTime.SpecifyKind(Start, DateTimeKind.Utc),
                    StartTimeLocal = DateTime.SpecifyKind(Start, DateTimeKind.Utc),
                    StopTime = ongoing ? (DateTime?)null : DateTime.SpecifyKind(Stop.Value, DateTimeKind.Utc),
                    Status = ongoing ? RecordingStatus.Recording : RecordingStatus.Completed,
                    VideoInfo = new RecordingVideoInfo(int.Parse(resolution[0], CultureInfo.InvariantCulture), int.Parse(resolution[1], CultureInfo.InvariantCulture), "25:1"),
                };
            }
        }
    }
}
