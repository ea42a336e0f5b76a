// Stand-in for the maker's Axis.Vapix video output API: a simulated device offers the sources
// named in its VideoOutput.Sources parameter (comma separated; none when absent, as on devices
// without a video output) and keeps the chosen one in VideoOutput.Source.
namespace Axis.Vapix.VideoOutput
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class VideoOutputClient : IVideoOutputClient
    {
        public Task<IReadOnlyList<VideoSource>> GetVideoSourcesAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            return Task.FromResult(SourcesOf(SimulatedDevices.Authorize(device)));
        }

        public Task SetVideoSourceAsync(VapixDevice device, VideoSource source, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            if (!SourcesOf(simulated).Any(s => s.Id == source.Id && s.Name == source.Name))
            {
                throw new VapixProtocolException($"{device} has no video source {source.Name}.");
            }

            simulated.SetParameter("VideoOutput.Source", source.Name);
            return Task.CompletedTask;
        }

        private static IReadOnlyList<VideoSource> SourcesOf(SimulatedDevice simulated) =>
            (simulated.GetParameter("VideoOutput.Sources") ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select((name, i) => new VideoSource(i, name.Trim()))
                .ToList();
    }
}
