namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    using System.IO;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.MediaStreaming;

    /// <summary>
    /// Writes MediaFrames to disk in the Mp4 format.
    /// </summary>
    internal class Mp4Writer : IMp4Writer, IWriteFilter<MediaFrame>
    {
        #region public const

        /// <summary>
        /// File extension for Mp4 files.
        /// </summary>
        public const string Mp4Extension = ".mp4";

        #endregion

        #region private data members

        /// <summary>
        /// The log.
        /// </summary>
        private readonly ILog log = Log.Create();

        /// <summary>
        /// The media file writer.
        /// </summary>
        private readonly IMediaFileWriter mediaFileWriter;

        /// <summary>
        /// The file path.
        /// </summary>
        private readonly string filePath;

        /// <summary>
        /// Whether this class has been started.
        /// </summary>
        private bool isStarted;

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Mp4Writer"/> class.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="mediaFileWriter">The media file writer.</param>
        public Mp4Writer(string filePath, IMediaFileWriter mediaFileWriter)
        {
            this.mediaFileWriter = mediaFileWriter;
            // Whatever extension the caller gives is replaced, so "clip.avi" is written as
            // "clip.mp4".
            this.filePath = Path.ChangeExtension(filePath, Mp4Extension);
        }

        #endregion

        #region IMp4Writer implementation

        /// <summary>
        /// Start writing to file.
        /// </summary>
        public void Start()
        {
            Asserter.Requires(!this.isStarted, "Cannot start when state is started");

            // MP4 export is never signed, so no password is passed.
            this.isStarted = true;
            this.mediaFileWriter.Start(ExportFormat.Mp4, this.filePath, false);
        }

        /// <summary>
        /// Gets the filter info.
        /// </summary>
        /// <returns>
        /// The <see cref="FilterInfo"/>.
        /// </returns>
        public FilterInfo GetFilterInfo()
        {
            return new FilterInfo("Mp4Writer", 1);
        }

        /// <summary>
        /// Stop.
        /// </summary>
        public void Stop()
        {
            // Stop may be called twice; the second call does nothing, so the file writer is
            // stopped only once.
            if (!this.isStarted)
            {
                this.log.Debug("Ignoring stop because state is already stopped");
                return;
            }

            this.isStarted = false;
            this.mediaFileWriter.Stop();
        }

        /// <summary>
        /// Write a media frame to the file.
        /// </summary>
        /// <param name="mediaFrame">The media frame.</param>
        public void Write(MediaFrame mediaFrame)
        {
            Parameter.RequiresNotNull(mediaFrame, "mediaFrame");

            // Frames that arrive after Stop are dropped instead of failing on a released file
            // writer.
            if (!this.isStarted)
            {
                this.log.Debug("Ignoring write because state is stopped");
                return;
            }

            this.mediaFileWriter.WriteMediaFrame(mediaFrame);
        }
        #endregion
    }
}
