/*
 * Turns collected site configuration data into the SiteSheetData model for the sheet. The header
 * comes from the current site name, the product name, a three-part product version and a logo
 * loaded from an embedded PNG resource. A camera header row is appended, followed by one row per
 * camera, and then an NVR header row, followed by one row per NVR. Per-device rows come from the
 * injected camera and NVR builders. Builds within a group run concurrently, but the camera group
 * finishes before the NVR group starts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using CameraCompanion.Sites.ConfigurationSheet.Private.CameraSheet;
using CameraCompanion.Sites.ConfigurationSheet.Private.NvrSheet;

using Common.Settings;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class ConfigurationSheetBuilder : IConfigurationSheetBuilder
    {
        /// <summary>
        /// Resource path inside this assembly's Light theme folder, where {0} is the image name
        /// without extension, so "LogoTransparent" resolves to .../Resources/LogoTransparent.png.
        /// </summary>
        private static readonly string PngImagePathFormat = string.Concat("/", Assembly.GetExecutingAssembly().GetName().Name, ";Component/Themes/Light/Resources/{0}.png");
        private static readonly string ConfigurationSheetLogoPath = PngImagePathFormat.FormatInvariant("LogoTransparent");

        private readonly ISiteService siteService;
        private readonly IVersionInfo versionInfo;
        private readonly ICameraConfigurationSheetBuilder cameraConfigurationSheetBuilder;
        private readonly INvrConfigurationSheetBuilder nvrConfigurationSheetBuilder;

        public ConfigurationSheetBuilder(ISiteService siteService, IVersionInfo versionInfo, ICameraConfigurationSheetBuilder cameraConfigurationSheetBuilder, INvrConfigurationSheetBuilder nvrConfigurationSheetBuilder)
        {
            this.cameraConfigurationSheetBuilder = cameraConfigurationSheetBuilder;
            this.nvrConfigurationSheetBuilder = nvrConfigurationSheetBuilder;
            this.siteService = siteService;
            this.versionInfo = versionInfo;
        }

        public async Task<SiteSheetData> BuildSiteSheetDataAsync(SiteConfigurationData siteConfigurationData)
        {
            // ToString(3) keeps three version components. The logo lookup throws
            // FileNotFoundException when the resource is absent, and that exception is caught by
            // the save command.
            var siteSheetData = new SiteSheetData(siteService.CurrentSite.Name, versionInfo.Value.ProductName,
                versionInfo.Value.ProductVersion.ToString(3), new Bitmap(ImageStreamService.GetImageStream(ConfigurationSheetLogoPath)));

            await AddCameraConfigurationsDataAsync(siteSheetData, siteConfigurationData.CameraConfigurations);
            await AddNvrConfigurationsDataAsync(siteSheetData, siteConfigurationData.NvrConfigurations);

            return siteSheetData;
        }

        private async Task AddCameraConfigurationsDataAsync(SiteSheetData siteSheetData, IEnumerable<CameraConfigurationData> cameraConfigurations)
        {
            siteSheetData.CameraSheetData.Add(new CameraHeaderSheetData());
            // ToList starts every camera build before awaiting. Task.WhenAll returns results in
            // input order, so rows keep the order of cameraConfigurations even though the builds
            // finish in any order.
            foreach (var cameraSheetData in await Task.WhenAll(cameraConfigurations.Select(cameraConfigurationSheetBuilder.BuildCameraSheetDataAsync).ToList()))
            {
                siteSheetData.CameraSheetData.Add(cameraSheetData);
            }
        }

        private async Task AddNvrConfigurationsDataAsync(SiteSheetData siteSheetData, IEnumerable<NvrConfigurationData> nvrConfigurations)
        {
            siteSheetData.NvrSheetData.Add(new NvrHeaderSheetData());
            // Same pattern as the camera rows: the header row goes first, then NVR rows in input
            // order.
            foreach (var cameraSheetData in await Task.WhenAll(nvrConfigurations.Select(nvrConfigurationSheetBuilder.BuildNvrSheetDataAsync).ToList()))
            {
                siteSheetData.NvrSheetData.Add(cameraSheetData);
            }
        }
    }
}
