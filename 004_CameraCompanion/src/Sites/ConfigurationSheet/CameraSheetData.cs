/*
 * Holds an optional camera snapshot image on top of the shared device sheet data.
 */
using System.Drawing;

namespace CameraCompanion.Sites.ConfigurationSheet
{
    public class CameraSheetData : DeviceSheetData
    {
        public CameraSheetData(Image snapshot = null)
        {
            Snapshot = snapshot;
        }

        public Image Snapshot { get; }
    }
}
