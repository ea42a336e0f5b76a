/*
 * Runs the export of one recording clip from a camera to a file. It gathers the camera's mount
 * orientation and stream profiles, picks the export format, gets a file writer from the factory
 * and puts a progress filter in front of it. A recording output thread then reads the clip's time
 * range and feeds frames through the progress filter into the writer. The returned task completes
 * only when the filter chain finishes executing.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.MediaStreaming;

using CameraCompanion.Devices.TiltOrientations;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    /// <summary>
    /// Class represents a set of actions that builds the filter chain from Media Runtime
    /// and executes the filter chain.
    /// </summary>
    internal class FilterThreadSessionHelper : IFilterThreadSessionHelper
    {
        #region Fields

        /// <summary>
        /// This interval is passed to ProgressReportFilter for its reports to the export progress
        /// producer.
        /// </summary>
        private static readonly TimeSpan ExportProgressInterval = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Each profile's VideoEncoding is compared with == against this value, so the match is
        /// exact and case-sensitive: "H265" would not force Asf.
        /// </summary>
        private const string H265Encoding = "h265";
        private readonly ITiltOrientationCache tiltOrientationCache;
        private readonly IFileWriterFactory fileWriterFactory;
        private readonly Func<IFilterThread, IFilterChainRunner> filterChainRunnerProvider;
        private readonly IFilterThreadProvider filterThreadProvider;
        private readonly IStreamProfilesCache streamProfilesCache;
        private readonly IExportFormatSetting exportFormatSetting;
        #endregion

        #region Constructors and destructor

        public FilterThreadSessionHelper(
            ITiltOrientationCache tiltOrientationCache,
            IFileWriterFactory fileWriterFactory,
            Func<IFilterThread, IFilterChainRunner> filterChainRunnerProvider,
            IFilterThreadProvider filterThreadProvider,
            IStreamProfilesCache streamProfilesCache,
            IExportFormatSetting exportFormatSetting)
        {
            this.tiltOrientationCache = tiltOrientationCache;
            this.fileWriterFactory = fileWriterFactory;
            this.filterChainRunnerProvider = filterChainRunnerProvider;
            this.filterThreadProvider = filterThreadProvider;
            this.streamProfilesCache = streamProfilesCache;
            this.exportFormatSetting = exportFormatSetting;
        }

        #endregion

        #region Methods

        public async Task GetFilterThreadSessionAsync(
            Cameras.Camera camera,
            RecordingClip recordingClip,
            string targetFilePath,
            string digitalSignature,
            IProgressProducer<TimeSpan> relativeExportProgress,
            CancellationToken cancellationToken)
        {
            Log.Info("GetFilterThreadSessionTask, camera: {0}, recording: {1}, target file: {2}", camera, recordingClip.RecordingId, targetFilePath);

            // Identifies the recording source by camera serial number, credentials and video
            // source index.
            var serverInformation = new MediaServerInformation(
                camera.SerialNumber,
                camera.Credentials,
                camera.VideoSourceIndex);

            var tiltOrientation = await tiltOrientationCache.GetTiltOrientationAsync(camera.Id);

            //if camera supports h265, we should export to asf even if export format setting does not match
            ExportFormat exportFormat = (await streamProfilesCache.GetStreamProfilesAsync(camera.Id)).Any(s => s.VideoEncoding == H265Encoding)
                ? ExportFormat.Asf
                : exportFormatSetting.Value.ExportFormat;


            // A camera with any H.265 stream profile forces Asf over the format setting; otherwise
            // the setting's format is used. Example: profiles h264 and h265 give Asf even when Mp4
            // is selected.
            var fileWriterParameters = new FileWriterParameters(targetFilePath, digitalSignature, recordingClip, camera, tiltOrientation, exportFormat);

            var fileWriter = fileWriterFactory.GetFileWriter(fileWriterParameters);

            // Frames pass through this filter before reaching the writer, so progress follows the
            // data handed on to the file.
            var progressReportFilter = new ProgressReportFilter(ExportProgressInterval, relativeExportProgress)
            {
                Output = fileWriter
            };

            // The thread reads the recording only from ClipStartTime to ClipStopTime and pushes
            // its output into the progress filter, the head of the chain.
            var filterThread = await filterThreadProvider.CreateRecordingOutputThreadAsync(
                serverInformation,
                recordingClip.RecordingId,
                recordingClip.ClipStartTime,
                recordingClip.ClipStopTime,
                progressReportFilter,
                nameof(RecordingExport),
                recordingClip.Recording.FrameRate,
                false);

            var filterChainRunner = filterChainRunnerProvider.Invoke(filterThread);

            // The cancellation token reaches only this step; the orientation, profile and
            // thread-creation awaits before it run without it.
            await filterChainRunner.ExecuteAsync(cancellationToken);
        }

        #endregion
    }
}
