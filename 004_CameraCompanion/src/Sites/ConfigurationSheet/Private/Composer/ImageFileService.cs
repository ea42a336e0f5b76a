/*
 * Writes images as numbered PNG files into a folder under the system temp path, and can delete
 * that folder again. The folder is created on the first save and reused by later saves until
 * RemoveTempFolder clears it. The file counter keeps rising across calls, so files from separate
 * batches never share a name. Saving runs on a long-running task. If an image fails to save, the
 * folder is deleted and a ConfigurationSheetException is thrown.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using Axis.Core.Threading;

    internal class ImageFileService : IImageFileService
    {
        private const string FolderPrefix = "ACC_";
        private const string PngExtension = ".png";
        /// <summary>
        /// The suffix is fixed for the instance's lifetime, so a save after RemoveTempFolder
        /// recreates the same folder path.
        /// </summary>
        private readonly Guid uniqueFolderSuffix = Guid.NewGuid();

        private string tempFolder;
        /// <summary>
        /// Nothing resets this counter, not even RemoveTempFolder. Saving 3 snapshots and then 1
        /// logo gives 1.png to 3.png and then 4.png.
        /// </summary>
        private int fileCount;

        public void RemoveTempFolder()
        {
            try
            {
                if (!string.IsNullOrEmpty(tempFolder))
                {
                    Log.Info("Removing temp folder {0}", tempFolder);
                    // The recursive delete removes every saved file. The field is cleared only
                    // after the delete succeeds, so a failed delete leaves the path set and a
                    // later call tries again.
                    Directory.Delete(tempFolder, true);
                    tempFolder = null;
                }
            }
            catch (IOException e)
            {
                Log.Warn("Could not delete temp files: {0}", e);
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Warn("Could not delete temp files: {0}", e);
            }
        }

        public Task<IList<string>> SaveImagesAsync(IList<Image> images)
        {
            return LongRunningTask.Run(() => SaveImages(images));
        }

        private IList<string> SaveImages(IEnumerable<Image> images)
        {
            List<string> paths;
            // The folder is created only when no path is remembered.
            if (string.IsNullOrEmpty(tempFolder))
            {
                tempFolder = Path.Combine(Path.GetTempPath(), FolderPrefix + uniqueFolderSuffix);
                try
                {
                    Directory.CreateDirectory(tempFolder);
                }
                catch (IOException ex)
                {
                    throw new ConfigurationSheetException("Could not create directory", ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new ConfigurationSheetException("Could not create directory", ex);
                }
            }

            paths = new List<string>();
            foreach (Image image in images)
            {
                // Pre-incrementing makes the first file 1.png. The invariant culture keeps the
                // file names as plain digits.
                string filePath = Path.Combine(tempFolder, (++fileCount).ToString(CultureInfo.InvariantCulture) + PngExtension);
                try
                {
                    image.Save(filePath, ImageFormat.Png);
                    paths.Add(filePath);
                }
                catch (ExternalException ex)
                {
                    // The delete also removes images saved earlier in this batch and in other
                    // batches.
                    RemoveTempFolder();
                    throw new ConfigurationSheetException("Could not save image", ex);
                }
            }

            return paths;
        }
    }
}
