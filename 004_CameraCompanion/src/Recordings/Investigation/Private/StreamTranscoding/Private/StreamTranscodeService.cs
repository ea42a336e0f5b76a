using Axis.Core.Threading;
using Axis.MediaStreaming;
using CameraCompanion.Cameras;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding
{
    /// <summary>
    /// Reads the recording span from the device that stores it and runs it through the transcode
    /// filter into a receiver; progress is the share of the span read so far (0 to 1).
    /// </summary>
    internal class StreamTranscodeService : IStreamTranscodeService
    {
        private readonly IFilterThreadProvider filterThreadProvider;
        private readonly Func<IFilterThread, IFilterChainRunner> filterChainRunnerProvider;
        private readonly Func<IMediaFrameTranscodeFilter> transcodeFilterProvider;
        private readonly Func<IMediaFrameReceiver> receiverProvider;

        public StreamTranscodeService(
            IFilterThreadProvider filterThreadProvider,
            Func<IFilterThread, IFilterChainRunner> filterChainRunnerProvider,
            Func<IMediaFrameTranscodeFilter> transcodeFilterProvider,
            Func<IMediaFrameReceiver> receiverProvider)
        {
            this.filterThreadProvider = filterThreadProvider;
            this.filterChainRunnerProvider = filterChainRunnerProvider;
            this.transcodeFilterProvider = transcodeFilterProvider;
            this.receiverProvider = receiverProvider;
        }

        public async Task<IList<JpegFrame>> GetImagesAsync(Camera camera, string recordingId, DateTime startTime, DateTime stopTime,
            IProgressProducer<double> progressProducer = null, CancellationToken cancellationToken = default)
        {
            var receiver = receiverProvider();
            var transcodeFilter = transcodeFilterProvider();
            transcodeFilter.Output = receiver;
            var progressFilter = new TranscodeProgressFilter(startTime, stopTime, progressProducer) { Output = transcodeFilter };

            var serverInformation = new MediaServerInformation(camera.SerialNumber, camera.Credentials, camera.VideoSourceIndex);
            var filterThread = await filterThreadProvider.CreateRecordingOutputThreadAsync(
                serverInformation, recordingId, startTime, stopTime, progressFilter, "FrameByFrame", discardAudio: true);

            await filterChainRunnerProvider(filterThread).ExecuteAsync(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            progressProducer?.Report(1.0);
            return receiver.Frames;
        }

        /// <summary>
        /// Reports how far the video frames have come through the span.
        /// </summary>
        private class TranscodeProgressFilter : PassFilter
        {
            private readonly DateTime startTime;
            private readonly DateTime stopTime;
            private readonly IProgressProducer<double> progressProducer;

            public TranscodeProgressFilter(DateTime startTime, DateTime stopTime, IProgressProducer<double> progressProducer)
            {
                this.startTime = startTime;
                this.stopTime = stopTime;
                this.progressProducer = progressProducer;
            }

            public override void Write(MediaFrame item)
            {
                if (item.MajorFormat == MajorFormat.Video && progressProducer != null && stopTime > startTime)
                {
                    var share = (item.StartTime - startTime).TotalMilliseconds / (stopTime - startTime).TotalMilliseconds;
                    progressProducer.Report(Math.Max(0, Math.Min(1, share)));
                }

                base.Write(item);
            }
        }
    }
}
