// Stand-in for the maker's Axis.Vapix.Recordings API: answers recording lists from what the simulated
// devices recorded (SimulatedRecordings: from their recording rules and disks). A camera stores its own
// video on the rule's disk (a search by its source number lists that source's); a recorder stores the
// cameras its rules name on "<serial>:<source>". The answer comes a little later, as a device's over the
// network; the recording running at the device's "now" is still recording.
namespace Axis.Vapix.Recordings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class RecordingClient : IRecordingClient
    {
        /// <summary>How long the device takes to answer a list.</summary>
        private static readonly TimeSpan AnswerTime = TimeSpan.FromMilliseconds(10);

        public async Task<IEnumerable<VapixRecording>> ListRecordingsAsync(VapixDevice device, SearchOptions options, CancellationToken ct)
        {
            await Task.Delay(AnswerTime, ct);
            var storing = SimulatedDevices.Authorize(device);
            options ??= new SearchOptions();
            var now = storing.UtcNow;
            var from = options.StartTime?.ToUniversalTime() ?? now.AddDays(-7);
            var to = options.EndTime?.ToUniversalTime() ?? now;
            IEnumerable<VapixRecording> recordings = SimulatedRecordings.Of(storing).List(from, to, now).Where(r => Matches(r, options));
            if (options.Offset != null)
            {
                recordings = recordings.Skip(options.Offset.Value);
            }

            if (options.Limit != null)
            {
                recordings = recordings.Take(options.Limit.Value);
            }

            return recordings.ToList();
        }

        public async Task<IEnumerable<VapixRecording>> ListActiveRecordingsAsync(VapixDevice device, CancellationToken ct)
        {
            await Task.Delay(AnswerTime, ct);
            var storing = SimulatedDevices.Authorize(device);
            var now = storing.UtcNow;
            return SimulatedRecordings.Of(storing).List(now.AddDays(-7), now, now).Where(r => r.Status == RecordingStatus.Recording).ToList();
        }

        /// <summary>A disk id "serial:source" picks one camera's recordings on a recorder, a camera's own source number that source's (a disk's name all); a group "storage_serial" one camera's.</summary>
        private static bool Matches(VapixRecording recording, SearchOptions options)
            => (options.DiskId == null || (options.DiskId.Contains(":") ? string.Equals(recording.DiskId, options.DiskId, StringComparison.OrdinalIgnoreCase) : !int.TryParse(options.DiskId, out var source) || source == recording.Source))
               && (options.RecordingGroup == null || string.Equals(options.RecordingGroup, "storage_" + recording.DiskId.Split(':')[0], StringComparison.OrdinalIgnoreCase));
    }
}
