using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport.ZipArchive
{
    internal interface IZipArchiveWriter
    {
        string ArchiveComment { get; set; }

        void AddFile(string filePath, string archiveDirectoryPath = null);

        void AddFilesFromDirectory(string directoryPath, string archiveDirectoryPath = null);

        void Save(string outputFilePath);

        Task SaveAsync(string outputFilePath);
    }
}
