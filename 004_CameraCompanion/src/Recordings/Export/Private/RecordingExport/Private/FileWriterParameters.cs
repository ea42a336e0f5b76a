/*
 * Bundles everything needed to create a file writer for one exported clip: destination path,
 * signature password, clip, camera, mount orientation and format. FilterThreadSessionHelper fills
 * it in. FileWriterFactory passes the whole object to the Asf writer provider but only FilePath to
 * the MP4 one.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Devices.TiltOrientations;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal class FileWriterParameters
    {
        #region Constructors

        public FileWriterParameters(string filePath, string signaturePassword, RecordingClip recordingClip, Camera camera, TiltOrientation tiltOrientation, ExportFormat exportFormat)
        {
            SignaturePassword = signaturePassword;
            RecordingClip = recordingClip;
            Camera = camera;
            TiltOrientation = tiltOrientation;
            ExportFormat = exportFormat;
            FilePath = filePath;
        }

        public string FilePath { get; }
        
        #endregion

        #region Properties

        public string SignaturePassword { get; }

        public RecordingClip RecordingClip { get; }

        public Camera Camera { get; }

        public TiltOrientation TiltOrientation { get; }

        public ExportFormat ExportFormat { get; }

        #endregion
    }
}
