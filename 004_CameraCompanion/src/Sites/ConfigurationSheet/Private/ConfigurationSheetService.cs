/*
 * Collects configuration data for every camera and NVR and turns it into a PDF sheet.
 * GetConfigurationDataAsync starts one sequence call per camera and per NVR at once, all sharing
 * one cancellation token. It waits for both groups and drops any null results.
 * CreateConfigurationSheetAsync checks its arguments and asks the builder for the sheet model. It
 * then hands that model to the composer, which writes it to the given path.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Axis.Core.Contracts;

using CameraCompanion.Cameras;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Sites.ConfigurationSheet.Private.CameraSheet;
using CameraCompanion.Sites.ConfigurationSheet.Private.NvrSheet;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class ConfigurationSheetService : IConfigurationSheetService
    {
        private readonly ICameraService cameraService;
        private readonly ICameraConfigurationSheetSequence cameraConfigurationSheetSequence;
        private readonly INvrConfigurationSheetSequence nvrConfigurationSheetSequence;
        private readonly IConfigurationSheetBuilder configurationSheetBuilder;
        private readonly ISheetComposerService sheetComposerService;
        private readonly INvrService nvrService;

        public ConfigurationSheetService(ICameraService cameraService, ICameraConfigurationSheetSequence cameraConfigurationSheetSequence, INvrConfigurationSheetSequence nvrConfigurationSheetSequence, ISheetComposerService sheetComposerService, INvrService nvrService, IConfigurationSheetBuilder configurationSheetBuilder)
        {
            this.cameraService = cameraService;
            this.cameraConfigurationSheetSequence = cameraConfigurationSheetSequence;
            this.nvrConfigurationSheetSequence = nvrConfigurationSheetSequence;
            this.sheetComposerService = sheetComposerService;
            this.nvrService = nvrService;
            this.configurationSheetBuilder = configurationSheetBuilder;
        }

        public async Task<SiteConfigurationData> GetConfigurationDataAsync(CancellationToken ct)
        {
            var cameraConfigurationsTask = Task.WhenAll(cameraService.Cameras.Select(camera => cameraConfigurationSheetSequence.GetConfigurationDataAsync(camera, ct)));
            var nvrConfigurationsTask = Task.WhenAll(nvrService.Devices.Select(nvr => nvrConfigurationSheetSequence.GetConfigurationDataAsync(nvr, ct)));

            // Waiting on both groups together means a failure in either one surfaces only after
            // both have finished; the next two awaits just read results that are already complete.
            await Task.WhenAll(cameraConfigurationsTask, nvrConfigurationsTask);
            var cameraConfigurationData = await cameraConfigurationsTask;
            var nvrConfigurationData = await nvrConfigurationsTask;

            // Null entries are filtered out so the sheet builders receive only actual device data.
            return new SiteConfigurationData(
                cameraConfigurationData.Where(data => data != null),
                nvrConfigurationData.Where(data => data != null));
        }

        public async Task CreateConfigurationSheetAsync(string filePath, SiteConfigurationData siteConfigurationData)
        {
            Parameter.RequiresNotNullOrWhiteSpace(filePath, nameof(filePath));
            Parameter.RequiresNotNull(siteConfigurationData, nameof(siteConfigurationData));

            // Building must complete before composing, since the composer needs the finished
            // SiteSheetData.
            var siteSheetData = await configurationSheetBuilder.BuildSiteSheetDataAsync(siteConfigurationData);
            await sheetComposerService.CreateConfigurationSheetAsync(filePath, siteSheetData);
        }
    }
}
