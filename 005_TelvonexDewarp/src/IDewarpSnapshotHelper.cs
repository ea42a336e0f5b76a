using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Telvonex.Dewarp
{
    /// <summary>
    /// Dewarps snapshot images.
    /// </summary>
    public interface IDewarpSnapshotHelper
    {
        /// <summary>
        /// Creates a dewarped copy of <paramref name="bitmap"/> as seen through <paramref name="dewarpData"/>.
        /// </summary>
        Task<BitmapSource> CreateDewarpedSnapshotAsync(DewarpData dewarpData, BitmapSource bitmap);
    }
}
