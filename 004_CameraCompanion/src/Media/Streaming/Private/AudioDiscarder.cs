/*
 * A media filter that drops audio frames, replaces each video-format frame with a new frame built
 * from its video media type, and forwards every other frame unchanged to Output. Output must be
 * assigned once before Start, Stop or Write is called.
 */
using Axis.Core.Logging;
using Axis.MediaStreaming;
using System;

namespace CameraCompanion.Media.Streaming.Private
{
    internal class AudioDiscarder : IAudioDiscarder
    {
        private readonly IAxisMediaTypeService axisMediaTypeService;
        private readonly ILog log = Log.Create();

        /// <summary>
        /// Start, Stop and Write use this without a null check, so it must be assigned first.
        /// </summary>
        private IWriteFilter<MediaFrame> output;

        public AudioDiscarder(IAxisMediaTypeService axisMediaTypeService)
        {
            this.axisMediaTypeService = axisMediaTypeService;
        }

        public IWriteFilter<MediaFrame> Output
        {
            get
            {
                return output;
            }
            set
            {
                // Once a non-null filter is stored, any further assignment throws.
                if (output != null)
                {
                    throw new InvalidOperationException("Output filter already set.");
                }

                output = value;
            }
        }

        public void Start()
        {
            log.Debug();

            output.Start();
        }

        public FilterInfo GetFilterInfo()
        {
            return new FilterInfo(nameof(AudioDiscarder));
        }

        public void Stop()
        {
            log.Debug();

            output.Stop();
        }

        public void Write(MediaFrame mediaFrame)
        {
            log.Trace(mediaFrame);

            // Audio frames end here and never reach the output.
            if (mediaFrame.MajorFormat == MajorFormat.Audio)
            {
                return;
            }

            if (mediaFrame.MajorFormat == MajorFormat.VideoFormat)
            {
                // The frame's media types are read, the video type is picked from them, and a
                // fresh frame for that type is sent in place of the original.
                var types = axisMediaTypeService.GetMediaTypes(mediaFrame);

                var videoType = axisMediaTypeService.TryGetVideoType(types);

                var newVideoFrame = axisMediaTypeService.CreateMediaTypeFrame(videoType);

                output.Write(newVideoFrame);
                return;
            }

            // Every other format is forwarded as received.
            output.Write(mediaFrame);
        }
    }
}
