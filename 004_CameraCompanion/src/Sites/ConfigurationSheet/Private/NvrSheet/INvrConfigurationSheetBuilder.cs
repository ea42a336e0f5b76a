/*
 * Declares turning Nvr configuration data into device sheet data.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.NvrSheet {
    internal interface INvrConfigurationSheetBuilder {
        Task<DeviceSheetData> BuildNvrSheetDataAsync(NvrConfigurationData configurationData);
    }
}
