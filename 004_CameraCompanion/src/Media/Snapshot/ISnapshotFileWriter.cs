using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace CameraCompanion.Media.Snapshot
{
    /// <summary>
    /// Service responsible for saving a bitmap to a file
    /// </summary>
    public interface ISnapshotFileWriter
    {
        /// <summary>
        /// Save a bitmap to path
        /// </summary>
        /// <param name="bitmap">the bitmap to save</param>
        /// <param name="filePath">the path of the filename to save to</param>
        /// <returns>a task that yields true if saving was successful</returns>
        Task<bool> SaveSnapshotAsync(BitmapSource bitmap, string filePath);
    }
}
