/*
 * When a feature toggle is on, writes a per-user FEATURE_BROWSER_EMULATION value that requests
 * IE11 standards rendering for this process. The value is named after the current application
 * domain's friendly name.
 */
using System;
using Axis.Core.Logging;
using Common.FeatureToggling;
using Microsoft.Win32;

namespace CameraCompanion.SignIn.OpenId.Private
{
    internal class WebBrowserRenderingModeService : IWebBrowserRenderingModeService
    {
        private const string Path = "SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION";
        private const int Ie11StandardsMode = 11001;

        private readonly IFeatureToggleService featureToggleService;

        public WebBrowserRenderingModeService(IFeatureToggleService featureToggleService)
        {
            this.featureToggleService = featureToggleService;
        }

        public void SetInternetExplorer11RenderingMode()
        {
            // With the toggle off, the registry is left untouched.
            if (!featureToggleService.NorraRiaIsEnabled)
            {
                return;
            }

            // CreateSubKey opens the key, or creates it if it is missing, as writable. A null
            // result is logged and turned into an exception.
            using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(Path, true))
            {
                if (registryKey == null)
                {
                    Log.Error("Failed to set web browser rendering mode to IE11");
                    throw new WebBrowserRenderingModeException("Failed to set web browser rendering mode to IE11");
                }

                var guid = AppDomain.CurrentDomain.FriendlyName;
                registryKey.SetValue(guid, Ie11StandardsMode, RegistryValueKind.DWord);
            }
        }
    }
}
