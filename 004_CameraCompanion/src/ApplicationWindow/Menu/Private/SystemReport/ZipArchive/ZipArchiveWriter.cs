/*
 * Collects the zip contents as file and directory paths, each with an optional folder inside the
 * archive. Nothing is read from disk until Save runs. Save builds a DotNetZip archive with UTF-8
 * entry names, sets the comment when one is given, and adds the single files first, then the
 * directories. SaveAsync runs Save through LongRunningTask.Run. The lists are never cleared, so a
 * second Save writes the same entries again.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using System.Threading.Tasks;
using Ionic.Zip;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport.ZipArchive
{
    internal class ZipArchiveWriter : IZipArchiveWriter
    {
        /// <summary>
        /// Pairs of source path and in-archive folder. A null or empty folder means the archive
        /// root.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> archiveFiles = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, string>> archiveDirectories = new List<KeyValuePair<string, string>>();

        public string ArchiveComment { get; set; }

        public void AddFile(string filePath, string archiveDirectoryPath = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(filePath);
            archiveFiles.Add(new KeyValuePair<string, string>(filePath, archiveDirectoryPath));
        }

        public void AddFilesFromDirectory(string directoryPath, string archiveDirectoryPath = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(directoryPath);
            archiveDirectories.Add(new KeyValuePair<string, string>(directoryPath, archiveDirectoryPath));
        }

        public void Save(string outputFilePath)
        {
            Log.Info("Saving zip file: {0}", outputFilePath);
            Parameter.RequiresNotNullOrWhiteSpace(outputFilePath);

            using (var zipFile = new ZipFile(System.Text.Encoding.UTF8))
            {
                // A null, empty or whitespace comment leaves the archive without one.
                if(!string.IsNullOrWhiteSpace(ArchiveComment))
                {
                    zipFile.Comment = ArchiveComment;
                }
                AddFiles(zipFile);
                AddFilesFromDirectories(zipFile);

                zipFile.Save(outputFilePath);
                Log.Info("Saving zip file done: {0}", outputFilePath);
            }
        }

        public Task SaveAsync(string outputFilePath)
        {
            return LongRunningTask.Run(() => Save(outputFilePath));
        }

        private void AddFiles(ZipFile zipFile)
        {
            foreach (var entry in archiveFiles)
            {
                // Null is mapped to an empty string, so an entry added without an archive path
                // lands at the zip's root rather than under its own source folder.
                zipFile.AddFile(entry.Key, string.IsNullOrEmpty(entry.Value) ? string.Empty : entry.Value);
            }
        }

        private void AddFilesFromDirectories(ZipFile zipFile)
        {
            foreach (var entry in archiveDirectories)
            {
                // Adds the directory's contents, subfolders included, under the given archive
                // folder; an empty value puts them at the root.
                zipFile.AddDirectory(entry.Key, string.IsNullOrEmpty(entry.Value) ? string.Empty : entry.Value);
            }
        }
    }
}
