/*
 * Top-level input for a site configuration sheet, pairing camera and Nvr configuration sequences.
 * Both must be non-null but may be empty, and neither is copied or enumerated here.
 */
using Axis.Core.Contracts;
using System.Collections.Generic;

namespace CameraCompanion.Sites.ConfigurationSheet
{
    public class SiteConfigurationData
    {
        public SiteConfigurationData(IEnumerable<CameraConfigurationData> cameraConfigurations, 
            IEnumerable<NvrConfigurationData> nvrConfigurations)
        {
            Parameter.RequiresNotNull(cameraConfigurations, "cameraConfigurations");
            Parameter.RequiresNotNull(nvrConfigurations, "nvrConfigurations");
            CameraConfigurations = cameraConfigurations;
            NvrConfigurations = nvrConfigurations;
        }

        public IEnumerable<CameraConfigurationData> CameraConfigurations { get; }
        public IEnumerable<NvrConfigurationData> NvrConfigurations { get; }
    }
}
