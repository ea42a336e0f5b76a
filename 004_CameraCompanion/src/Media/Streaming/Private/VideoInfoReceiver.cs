/*
 * A pass-through filter that watches for video-info frames. When one arrives it raises
 * VideoInfoReceived with the info read from that frame, then forwards every frame unchanged to
 * Output. Output must be assigned once before use.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;
using Axis.MediaStreaming.ServerClientConnection;
using System;

namespace CameraCompanion.Media.Streaming.Private
{
    internal class VideoInfoReceiver : IWriteFilter<MediaFrame>
    {
        private IWriteFilter<MediaFrame> output;

        /// <summary>
        /// Raised from Write on the writing thread, before the frame is forwarded.
        /// </summary>
        public event EventHandler<VideoInfoEventArgs> VideoInfoReceived;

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
            Log.Debug();

            output.Start();
        }

        public FilterInfo GetFilterInfo()
        {
            return new FilterInfo(nameof(VideoInfoReceiver));
        }

        public void Stop()
        {
            Log.Debug();

            output.Stop();
        }

        public void Write(MediaFrame mediaFrame)
        {
            if (mediaFrame.MajorFormat == MajorFormat.VideoInfo)
            {
                Log.Debug("Video info frame received.");

                // The event is raised before forwarding, so an exception from a handler keeps this
                // frame from reaching the output.
                OnVideoInfoReceivedEvent(new VideoInfoEventArgs(VideoInfo.FromMediaFrame(mediaFrame)));
            }

            output.Write(mediaFrame);
        }

        /// <summary>
        /// Derived classes can override this to change or extend how the event is raised.
        /// </summary>
        protected virtual void OnVideoInfoReceivedEvent(VideoInfoEventArgs e)
        {
            RaiseEvent(VideoInfoReceived, e);
        }

        private void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            // The handler arrives as a parameter copy, so an unsubscribe after this check cannot
            // null it before the call.
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
