/*
 * Declares turning one camera's configuration data into the data for its sheet.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.CameraSheet {
    internal interface ICameraConfigurationSheetBuilder {
        Task<CameraSheetData> BuildCameraSheetDataAsync(CameraConfigurationData configurationData);
    }
}
