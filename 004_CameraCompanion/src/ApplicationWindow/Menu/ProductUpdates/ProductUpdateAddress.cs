/*
 * Builds the addresses used for product updates. The update-check address is made by filling the
 * server address setting, used as a composite format string, with the running product version, the
 * OS version and the selected language code. A marker is appended while the initial-check setting
 * is true. The product download page address is a fixed constant.
 */
using System.Globalization;
using Common.Localization;
using Common.OS;
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    internal class ProductUpdateAddress : IProductUpdateAddress
    {
        private const string DownloadProductUrl = "https://www.vendor.example/r/?keyword=productpage";
        private const string InitialUpdateParameter = "&initial";
        
        private readonly IUpdateServerAddressSetting updateServerAddressSetting;
        private readonly IVersionInfo versionInfo;
        private readonly IOSVersion osVersion;
        private readonly ILanguageService languageService;
        private readonly IIsInitialUpdateCheckSettings isInitialUpdateCheckSettings;

        public ProductUpdateAddress(
            IUpdateServerAddressSetting updateServerAddressSetting,
            IVersionInfo versionInfo, IOSVersion osVersion,
            ILanguageService languageService,
            IIsInitialUpdateCheckSettings isInitialUpdateCheckSettings)
        {
            this.updateServerAddressSetting = updateServerAddressSetting;
            this.versionInfo = versionInfo;
            this.osVersion = osVersion;
            this.languageService = languageService;
            this.isInitialUpdateCheckSettings = isInitialUpdateCheckSettings;
        }
        
        public string UpdateServerAddress 
        {
            get
            {
                // The setting value must use placeholders {0} for the product version, {1} for the
                // OS version and {2} for the language code. Invariant culture keeps the formatted
                // values the same in every UI locale.
                var address = string.Format(CultureInfo.InvariantCulture, updateServerAddressSetting.Value, versionInfo.Value.ProductVersion, osVersion.Value, languageService.GetSelectedLanguageCode());
                if (isInitialUpdateCheckSettings.Value)
                {
                    // The marker begins with '&', so the formatted address must already contain a
                    // query string for the result to stay well formed.
                    address += InitialUpdateParameter;
                }

                return address;
            }
        }

        public string DownloadProductAddress => DownloadProductUrl;
    }
}
