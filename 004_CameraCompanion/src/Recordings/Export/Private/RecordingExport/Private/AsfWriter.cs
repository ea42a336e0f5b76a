namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.MediaStreaming;

    using Cameras;
    using Devices.TiltOrientations;
    using Playback.Scheduling;

    /// <summary>
    /// Writes MediaFrames to disk in the Asf format.
    /// </summary>
    internal class AsfWriter : IAsfWriter, IWriteFilter<MediaFrame>
    {
        #region FileExtension

        /// <summary>
        /// The ASF file extension (without the .).
        /// </summary>
        private const string AsfExtension = ".asf";
        #endregion

        #region Private DataMembers

        /// <summary>
        /// The log.
        /// </summary>
        private readonly ILog log = Log.Create();

        /// <summary>
        /// The media frame buffer.
        /// </summary>
        private readonly List<MediaFrame> mediaFrameBuffer = new List<MediaFrame>();

        /// <summary>
        /// The media file writer.
        /// </summary>
        private readonly IMediaFileWriter mediaFileWriter;

        /// <summary>
        /// The file path.
        /// </summary>
        private readonly string filePath;

        /// <summary>
        /// The signature password.
        /// </summary>
        private readonly string signaturePassword;

        /// <summary>
        /// The camera instance.
        /// </summary>
        private readonly Camera camera;

        /// <summary>
        /// The recording clip instance.
        /// </summary>
        private readonly RecordingClip recordingClip;

        /// <summary>
        /// Written into the file attributes together with the recording details.
        /// </summary>
        private readonly TiltOrientation tiltOrientation;

        /// <summary>
        /// Whether this class has been started.
        /// </summary>
        private bool isStarted;

        /// <summary>
        /// The first frame time.
        /// </summary>
        private DateTime? firstFrameTime;
        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AsfWriter"/> class.
        /// </summary>
        /// <param name="parameters">File parameters object containing required members,
        /// e.g Camera, file path and recording clip instances.</param>
        /// <param name="mediaFileWriter">The media file writer.</param>
        public AsfWriter(FileWriterParameters parameters, IMediaFileWriter mediaFileWriter)
        {
            this.mediaFileWriter = mediaFileWriter;
            this.filePath = Path.ChangeExtension(parameters.FilePath, AsfExtension);
            this.signaturePassword = parameters.SignaturePassword;
            this.recordingClip = parameters.RecordingClip;
            this.tiltOrientation = parameters.TiltOrientation;
            this.camera = parameters.Camera;
        }
        #endregion

        #region IAsfWriter implementation

        /// <summary>
        /// Start writing to file.
        /// </summary>
        public void Start()
        {
            Asserter.Requires(!this.isStarted, "Cannot start when state is started");

            // ASF export is always signed, with the password from the file parameters.
            this.isStarted = true;

            this.mediaFileWriter.Start(ExportFormat.Asf, this.filePath, true, this.signaturePassword);
        }

        /// <summary>
        /// Gets the filter info.
        /// </summary>
        /// <returns>
        /// The <see cref="FilterInfo"/>.
        /// </returns>
        public FilterInfo GetFilterInfo()
        {
            return new FilterInfo("AsfWriter", 1);
        }

        /// <summary>
        /// Stop.
        /// </summary>
        public void Stop()
        {
            if (!this.isStarted)
            {
                this.log.Debug("Ignoring stop because state is already stopped");
                return;
            }

            try
            {
                // Hack!
                // If the stop method is called before any content frames have been received,
                // the mediaFrameBuffer will never be flushed and the recording will not be written to disk.
                // We workaround that by manually writing out frames in the buffer and also bypassing the firstFrameTime
                // if not set.
                // This fix resolves the issue of not being able to export night view recordings when there has
                // not been motion at the storage.
                // We need to keep firstFrameTime set to MinValue for all source streams to avoid issues with sampling time.
                if (this.mediaFrameBuffer.Any())
                {
                    this.firstFrameTime = DateTime.MinValue;
                    this.WriteBuffer();
                }
            }
            finally
            {
                // Runs even if flushing the buffer throws, so the file writer is always finalized
                // and the state reset.
                this.isStarted = false;
                this.firstFrameTime = null;
                this.mediaFileWriter.Stop();
            }
        }

        /// <summary>
        /// Write a media frame to the file.
        /// </summary>
        /// <param name="mediaFrame">The media frame.</param>
        public void Write(MediaFrame mediaFrame)
        {
            Parameter.RequiresNotNull(mediaFrame, "mediaFrame");

            if (!this.isStarted)
            {
                this.log.Debug("Ignoring write because state is stopped");
                return;
            }

            // The first content frame fixes the start time. Attributes must go in before any
            // sample, then the frames held so far are written ahead of this one.
            if (this.TryUpdateFirstFrameTime(mediaFrame))
            {
                this.WriteFileAttributes();

                this.WriteBuffer();
            }

            // Frames that come before any video, audio or metadata, such as the media type, are
            // held back until the start time is known.
            if (this.ShouldBufferFrame())
            {
                this.mediaFrameBuffer.Add(mediaFrame);
                return;
            }

            this.mediaFileWriter.WriteMediaFrame(mediaFrame);
        }
        #endregion

        #region methods

        /// <summary>
        /// Updates the first frame time.
        /// </summary>
        /// <param name="mediaFrame">The media frame to inspect.</param>
        /// <returns>True if the first frame time was updated.</returns>
        private bool TryUpdateFirstFrameTime(MediaFrame mediaFrame)
        {
            // Metadata counts as content here, so a clip with only metadata still starts the
            // export.
            if (!this.firstFrameTime.HasValue && IsContentFrame(mediaFrame))
            {
                this.firstFrameTime = mediaFrame.StartTime;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the file attributes.
        /// </summary>
        private void WriteFileAttributes()
        {
            var recording = this.recordingClip.Recording;

            var startTime = this.firstFrameTime.Value;
            // The clip's stop time is what is passed on as the duration.
            var duration = this.recordingClip.ClipStopTime;
            var recordingSize = new Size(recording.Width, recording.Height);

            var fileAttributes = new AsfFileAttributes(
                this.tiltOrientation,
                startTime, 
                duration, 
                recording.FrameRate, 
                recordingSize, 
                this.recordingClip.RecordingCategory);

            this.mediaFileWriter.WriteFileAttributes(this.camera, fileAttributes);
        }
        
        /// <summary>
        /// Determines whether the current media frame should be buffered or not.
        /// </summary>
        /// <returns>True if the media frame should be buffered.</returns>
        private bool ShouldBufferFrame()
        {
            return !this.firstFrameTime.HasValue;
        }

        /// <summary>
        /// Writes all frames in the media frame buffer to the file and clears the buffer.
        /// </summary>
        private void WriteBuffer()
        {
            // Each buffered frame goes back through Write. The start time is set by then, so none
            // is buffered again and each reaches the file writer in the order received.
            foreach (var mediaFrame in this.mediaFrameBuffer)
            {
                this.Write(mediaFrame);
            }

            // Clearing after the loop, not during it, keeps the list unchanged while it is being
            // iterated.
            this.mediaFrameBuffer.Clear();
        }

        /// <summary>
        /// Determines whether the specified media frame is a content frame.
        /// </summary>
        /// <param name="mediaFrame">The media frame.</param>
        /// <returns>True of the media frame is a content frame.</returns>
        private static bool IsContentFrame(MediaFrame mediaFrame)
        {
            return mediaFrame.MajorFormat == MajorFormat.Video
                   || mediaFrame.MajorFormat == MajorFormat.Audio
                   || mediaFrame.MajorFormat == MajorFormat.Metadata;
        }
        #endregion
    }
}
