/*
 * Chooses the file writer for an export from the requested format. Asf writers are built from the
 * full FileWriterParameters, while MP4 writers receive only the target file path. Both come from
 * injected provider delegates, and GetFileWriter invokes one of them on each call.
 */
using System;

using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.MediaStreaming;

using CameraCompanion.Recordings.Export.Private.RecordingExport;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    /// <summary>
    /// Factory to get correct <see cref="IWriteFilter{T}"/> for a <see cref="FileWriterParameters"/>.
    /// </summary>
    [SingleInstance]
    internal class FileWriterFactory : IFileWriterFactory
    {
        private readonly Func<FileWriterParameters, IAsfWriter> asfWriterProvider;
        private readonly Func<string, IMp4Writer> mp4WriterProvider;

        public FileWriterFactory(
            Func<FileWriterParameters, IAsfWriter> asfWriterProvider,
            Func<string, IMp4Writer> mp4WriterProvider)
        {
            this.asfWriterProvider = asfWriterProvider;
            this.mp4WriterProvider = mp4WriterProvider;
        }

        /// <inheritdoc/>
        public IWriteFilter<MediaFrame> GetFileWriter(FileWriterParameters parameters)
        {
            switch (parameters.ExportFormat)
            {
                case ExportFormat.Asf:
                    return asfWriterProvider.Invoke(parameters);
                case ExportFormat.Mp4:
                    return mp4WriterProvider.Invoke(parameters.FilePath);
                // For a format with no case, Asserter.Fail is called and, if it returns, null is
                // handed back, leaving the caller without a writer.
                default:
                    Asserter.Fail("Unknown export format: {0}", parameters.ExportFormat);
                    return null;
            }
        }
    }
}
