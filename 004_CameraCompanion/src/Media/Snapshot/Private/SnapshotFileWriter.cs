/*
 * Encodes a bitmap as JPEG and writes it to a file on a long-running background task, reporting
 * success as a boolean. Expected file-system and argument failures are logged as warnings and
 * turned into false rather than faulting the task.
 */
using Axis.Core.Logging;
using Axis.Core.Threading;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace CameraCompanion.Media.Snapshot.Private
{
    class SnapshotFileWriter : ISnapshotFileWriter
    {
        public Task<bool> SaveSnapshotAsync(BitmapSource bitmap, string filePath)
        {
            return LongRunningTask.Run(() =>
            {
                // The encoder and frame are built outside the try, so an exception here faults the
                // returned task instead of producing false.
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                try
                {
                    // An existing file is left untouched and counts as success, so a repeated
                    // request for the same path does not overwrite it.
                    if(File.Exists(filePath))
                    {
                        return true;
                    }

                    using (var fileStream = File.OpenWrite(filePath))
                    {
                        encoder.Save(fileStream);
                    }
                }
                catch(IOException ioException)
                {
                    Log.Warn("Failed to save snapshot: {0}", ioException);
                    return false;
                }
                catch (UnauthorizedAccessException uex)
                {
                    Log.Warn("Failed to save snapshot: {0}", uex);
                    return false;
                }
                catch (ArgumentException aex)
                {
                    Log.Warn("Failed to save snapshot: {0}", aex);
                    return false;
                }
                return true;
            });
        }
    }
}
