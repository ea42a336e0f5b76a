namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;

    using AXISFILEWRITERLib;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.MediaStreaming;

    using CameraCompanion.Cameras;

    using global::Common.Extensions;

    using FileFormat = AXISFILEWRITERLib.FileFormat;
    using StreamType = AXISFILEWRITERLib.StreamType;

    /// <summary>
    /// Class used to write media to file.
    /// </summary>
    internal class MediaFileWriter : IMediaFileWriter
    {
        #region private data members

        /// <summary>
        /// The file attributes writer.
        /// </summary>
        private readonly IFileAttributesWriter fileAttributesWriter;

       /// <summary>
        /// The log.
        /// </summary>
        private readonly ILog log = Log.Create();

        /// <summary>
        /// The last video time.
        /// </summary>
        private DateTime? lastVideoTime;

        /// <summary>
        /// The last audio time.
        /// </summary>
        private DateTime? lastAudioTime;

        /// <summary>
        /// The first frame time.
        /// </summary>
        private DateTime? firstFrameTime;

        /// <summary>
        /// The first MediaFrame.
        /// </summary>
        private MediaFrame firstMediaFrame;

        /// <summary>
        /// The Axis file writer.
        /// </summary>
        private IAxisFileWriter axisFileWriter;

        /// <summary>
        /// Set by Start and used by the first MediaType frame, which begins the recording at this
        /// path.
        /// </summary>
        private string exportFilePath;
        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFileWriter"/> class.
        /// </summary>
        /// <param name="fileAttributesWriter">
        /// The file attributes writer.
        /// </param>
        public MediaFileWriter(IFileAttributesWriter fileAttributesWriter)
        {
            this.fileAttributesWriter = fileAttributesWriter;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Start file export with the specified file format to the specified file path.
        /// </summary>
        /// <param name="fileFormat">The export file format.</param>
        /// <param name="filePath">The export file path.</param>
        /// <param name="shouldAddSignature">Whether to add signature or not.</param>
        /// <param name="signaturePassword">The signature password.</param>
        /// <exception cref="MediaRuntimeException">Thrown when the AXIS File Writer is not supported.</exception>
        public void Start(ExportFormat fileFormat, string filePath, bool shouldAddSignature, string signaturePassword = null)
        {
            Parameter.Requires(!string.IsNullOrWhiteSpace(filePath), "filePath");
            // A writer instance exports one file at a time; Stop must run before it can start
            // again.
            Asserter.Requires(this.axisFileWriter == null, "Cannot start when state is started");

            // Probes capability with a throwaway COM instance before creating the one kept for
            // writing.
            if (!CheckRecordingCapability())
            {
                throw new MediaRuntimeException();
            }

            this.exportFilePath = filePath;
            // Signature and file format are set on the new writer before any frame reaches
            // BeginRecord.
            this.axisFileWriter = new AxisFileWriter();

            if (shouldAddSignature)
            {
                this.AddSignature(signaturePassword);
            }

            this.SetFileFormat(fileFormat);
        }

        /// <summary>
        /// Stop.
        /// </summary>
        public void Stop()
        {
            if (this.axisFileWriter == null)
            {
                return;
            }

            try
            {
                this.log.Debug("FileWriter end record");

                // Reset state that depends on an active file being written.
                this.lastVideoTime = null;
                this.lastAudioTime = null;
                this.firstFrameTime = null;
                this.firstMediaFrame = null;
                this.axisFileWriter.EndRecording();
            }
            catch (COMException exception)
            {
                const string Warning = "Error when finalizing file. Note that Windows 7 only allows exported files to be max 4 GB when exporting to Mp4: {0}";
                this.log.Warn(Warning, exception);
                throw new MediaException("Could not finalize the exported file.", exception);
            }
            finally
            {
                // Runs even when EndRecording throws, so the COM object is always released and the
                // writer can be started again. Only a COM object can be released (the file writer
                // stand-in is a managed object).
                if (Marshal.IsComObject(this.axisFileWriter)) Marshal.FinalReleaseComObject(this.axisFileWriter);
                this.axisFileWriter = null;
            }
        }

        /// <summary>
        /// Writes the file attributes.
        /// </summary>
        /// <param name="camera">The camera that was recorded.</param>
        /// <param name="fileAttributes">The attributes to write into the exported file.</param>
        public void WriteFileAttributes(Camera camera, AsfFileAttributes fileAttributes)
        {
            Parameter.RequiresNotNull(camera, "camera");
            Parameter.RequiresNotNull(fileAttributes, "fileAttributes");
            // Attributes can only go in before the first video or audio sample, so callers must
            // write them before any content frame.
            Asserter.Requires(!this.lastVideoTime.HasValue && !this.lastAudioTime.HasValue, "Attributes must be set before any frames has been written to file.");

            this.fileAttributesWriter.WriteAttributes(this.axisFileWriter.AttributeStore, camera, fileAttributes);
        }

        /// <summary>
        /// Write a media frame to disk.
        /// </summary>
        /// <param name="mediaFrame">The media frame.</param>
        public void WriteMediaFrame(MediaFrame mediaFrame)
        {
            Parameter.RequiresNotNull(mediaFrame, "mediaFrame");
            Asserter.Requires(this.axisFileWriter != null, "Need to start before writing frames.");

            // Ordering checks run before the frame is written, so a rejected frame never reaches
            // the file or changes the stored times.
            WriteArgumentChecks(mediaFrame);

            // Timeline and Event frames have no place in the file and are dropped after the
            // checks.
            if (mediaFrame.MajorFormat == MajorFormat.Timeline)
            {
                return;
            }

            if (mediaFrame.MajorFormat == MajorFormat.Event)
            {
                return;
            }

            // The first frame is always a MediaType here, because the argument checks reject
            // anything else while none is stored.
            if (this.firstMediaFrame == null)
            {
                this.firstMediaFrame = mediaFrame;
            }
            else if (mediaFrame.MajorFormat == MajorFormat.MediaType)
            {
                // Note:
                // We currently allow export of different first/last video resolutions.
                // This should be sufficient for most use cases.
                return;
            }

            switch (mediaFrame.MajorFormat)
            {
                case MajorFormat.MediaType:
                    WriteMediaType(mediaFrame);
                    break;
                case MajorFormat.Configuration:
                    WriteConfiguration(mediaFrame);
                    break;
                case MajorFormat.Video:
                    WriteVideo(mediaFrame);
                    break;
                case MajorFormat.Audio:
                    WriteAudio(mediaFrame);
                    break;
                default:
                    string majorFormatDescription = MajorFormatDescription.GetDescription(mediaFrame.MajorFormat);
                    throw new MediaException("Unexpected major format found in file: {0}", majorFormatDescription);
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Configure the file writer to encrypt the file with the specified password.
        /// </summary>
        /// <param name="signaturePassword">The signature password.</param>
        private void AddSignature(string signaturePassword)
        {
            this.axisFileWriter.AddSignature = true;
            // A null password becomes an empty string, since the signing writer takes a string
            // value.
            this.axisFileWriter.SignaturePassword = signaturePassword ?? string.Empty;
        }

        /// <summary>
        /// Sets the file format.
        /// </summary>
        /// <param name="fileFormat">The destination file format.</param>
        private void SetFileFormat(ExportFormat fileFormat)
        {
            switch (fileFormat)
            {
                case ExportFormat.Asf:
                    this.axisFileWriter.FileFormat = FileFormat.FileFormatASF;
                    break;
                case ExportFormat.Mp4:
                    this.axisFileWriter.FileFormat = FileFormat.FileFormatMP4;
                    break;
                default:
                    Asserter.Fail("Unknown file format: " + fileFormat);
                    break;
            }
        }

        /// <summary>
        /// Check if the AXIS File Writer supports recording (native drivers exist for H.264).
        /// </summary>
        /// <returns>True if it supports recording</returns>
        private static bool CheckRecordingCapability()
        {
            try
            {
                AxisFileWriter axisFileWriter = new AxisFileWriter();
                bool result = axisFileWriter.CheckRecordingCapability();
                if (Marshal.IsComObject(axisFileWriter)) Marshal.FinalReleaseComObject(axisFileWriter);
                return result;
            }
            catch (FileNotFoundException e)
            {
                Log.Info("Unable to load AxisFileWriter {0}", e);
                return false;
            }
        }

        /// <summary>
        /// Writes a media type frame to the exported file.
        /// </summary>
        /// <param name="mediaFrame">The frame to write.</param>
        /// <exception cref="MediaException">Thrown when writing a media type frame to Axis file writer failed.</exception>
        private void WriteMediaType(MediaFrame mediaFrame)
        {
            try
            {
                this.axisFileWriter.BeginRecord(this.exportFilePath, mediaFrame.GetData());
            }
            catch (COMException exception)
            {
                throw new MediaException("Could not start writing to AXIS File Writer.", exception);
            }
        }

        /// <summary>
        /// Writes a configuration frame to the exported file.
        /// </summary>
        /// <param name="mediaFrame">The frame to write.</param>
        /// <exception cref="MediaException">Thrown when writing a configuration frame to Axis file writer failed.</exception>
        private void WriteConfiguration(MediaFrame mediaFrame)
        {
            try
            {
                // Configuration samples go on the video stream with time zero, ahead of the timed
                // frames.
                this.axisFileWriter.WriteStreamSample(
                    (int)StreamType.StreamTypeVideo, 
                    0, 
                    0, 
                    mediaFrame.GetData());
            }
            catch (COMException exception)
            {
                throw new MediaException("Could not write configuration frame to AXIS File Writer.", exception);
            }
        }

        /// <summary>
        /// Writes a video frame to the exported file.
        /// </summary>
        /// <param name="mediaFrame">The frame to write.</param>
        /// <exception cref="MediaException">Thrown when writing a video frame to Axis file writer failed.</exception>
        private void WriteVideo(MediaFrame mediaFrame)
        {
            // The first video or audio frame sets time zero; every later sample time is measured
            // from it.
            this.SetFirstFrameTime(mediaFrame.StartTime);
            this.lastVideoTime = mediaFrame.StartTime;
            try
            {
                this.axisFileWriter.WriteStreamSample(
                    (int)StreamType.StreamTypeVideo, 
                    this.GetSampleTime(mediaFrame), 
                    0, 
                    mediaFrame.GetData());
            }
            catch (COMException exception)
            {
                throw new MediaException("Could not write video frame to AXIS File Writer.", ErrorMediaType.Video, exception);
            }
        }

        /// <summary>
        /// Writes an audio frame to the exported file.
        /// </summary>
        /// <param name="mediaFrame">The frame to write.</param>
        /// <exception cref="MediaException">Thrown when writing a video frame to Axis file writer failed.</exception>
        private void WriteAudio(MediaFrame mediaFrame)
        {
            this.SetFirstFrameTime(mediaFrame.StartTime);
            this.lastAudioTime = mediaFrame.StartTime;

            try
            {
                this.axisFileWriter.WriteStreamSample(
                    (int)StreamType.StreamTypeAudio, 
                    this.GetSampleTime(mediaFrame), 
                    0,
                    mediaFrame.GetData());
            }
            catch (COMException exception)
            {
                throw new MediaException("Could not write audio frame to AXIS File Writer.", ErrorMediaType.Audio, exception);
            }
        }

        /// <summary>
        /// Performs argument checks on the specified <see cref="MediaFrame"/>.
        /// </summary>
        /// <param name="mediaFrame">Media frame to check.</param>
        private void WriteArgumentChecks(MediaFrame mediaFrame)
        {
            if (mediaFrame.MajorFormat == MajorFormat.Timeline)
            {
                return;
            }

            // No stored first frame means nothing has begun the recording, so only a MediaType may
            // come first.
            if (this.firstMediaFrame == null && mediaFrame.MajorFormat != MajorFormat.MediaType)
            {
                string exceptionMessage =
                    string.Format(
                        CultureInfo.InvariantCulture, 
                        "MajorFormat of first frame must be MediaType. Found {0} {1}",
                        mediaFrame,
                        MajorFormatDescription.GetDescription(mediaFrame.MajorFormat));

                throw new ArgumentException(exceptionMessage);
            }

            // Applies only once a first MediaType is stored; the check throws when the new one
            // differs from it.
            if (mediaFrame.MajorFormat == MajorFormat.MediaType && this.firstMediaFrame != null)
            {
                if (!this.firstMediaFrame.Equals(mediaFrame))
                {
                    // The file was begun with another media type.
                    throw new ArgumentException("Different MediaType received.", "mediaFrame");
                }
            }

            if (mediaFrame.MajorFormat == MajorFormat.Video)
            {
                // The first video frame must be a sync point so playback can start decoding at the
                // beginning of the file.
                if (this.lastVideoTime == null && !mediaFrame.IsSyncPoint)
                {
                    throw new ArgumentException("First video frame must be sync point.", "mediaFrame");
                }

                // Video timestamps must rise strictly; a repeated timestamp is rejected the same
                // as an earlier one.
                if (this.lastVideoTime != null && mediaFrame.StartTime <= this.lastVideoTime)
                {
                    const string Format = "Video timestamp {0} is less than or equal to previous video timestamp: {1}";
                    string exceptionMessage = string.Format(
                        CultureInfo.InvariantCulture,
                        Format,
                        mediaFrame.StartTime.AsLogFormat(),
                        this.lastVideoTime.Value.AsLogFormat());

                    throw new ArgumentException(exceptionMessage, "mediaFrame");
                }
            }

            // Audio has its own last time, so audio and video may interleave as long as each
            // stream rises on its own.
            if (mediaFrame.MajorFormat == MajorFormat.Audio && this.lastAudioTime != null && mediaFrame.StartTime <= this.lastAudioTime)
            {
                const string Format = "Audio timestamp {0} is less than or equal to previous audio timestamp: {1}.";
                string exceptionMessage = string.Format(
                    CultureInfo.InvariantCulture,
                        Format,
                        mediaFrame.StartTime.AsLogFormat(),
                        this.lastAudioTime.GetValueOrDefault().AsLogFormat());
                throw new ArgumentException(exceptionMessage, "mediaFrame");
            }
        }

        /// <summary>
        /// Set the first frame time if not already set.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        private void SetFirstFrameTime(DateTime startTime)
        {
            if (!this.firstFrameTime.HasValue)
            {
                this.firstFrameTime = startTime;
            }
        }

        /// <summary>
        /// Calculates the sample time for the specified <see cref="MediaFrame"/> instance.
        /// </summary>
        /// <param name="mediaFrame">Media frame to calculate sample time for.</param>
        /// <returns>Normalized sample time in ulong values.</returns>
        /// <exception cref="MediaException">Thrown when the media frame time has no correspondence.</exception>
        private ulong GetSampleTime(MediaFrame mediaFrame)
        {
            // Comparing with a null first time gives false, but writers always set it before
            // asking for a sample time.
            if (mediaFrame.StartTime < this.firstFrameTime)
            {
                throw new MediaException(
                    "The media frame time {0} is less than the start time of the recording {1}. Major Format: {2}", 
                    mediaFrame.StartTime.AsLogFormat(), 
                    this.firstFrameTime.GetValueOrDefault().AsLogFormat(), 
                    MajorFormatDescription.GetDescription(mediaFrame.MajorFormat));
            }

            // The result is a count of 100 ns ticks from the first frame; a frame 1.5 s after it
            // gives 15,000,000.
            TimeSpan sampleTime = mediaFrame.StartTime - this.firstFrameTime.GetValueOrDefault();
            return Convert.ToUInt64(sampleTime.Ticks);
        }
        #endregion
    }
}
