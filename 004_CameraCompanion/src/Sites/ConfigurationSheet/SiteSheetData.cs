/*
 * Top-level model of a site configuration sheet. Site name, product name and version must not be
 * null or blank, and the logo must not be null, all checked at construction. The camera and NVR
 * row lists start empty and are filled afterwards; camera rows are CameraSheetData, while NVR rows
 * are plain DeviceSheetData.
 */
using System.Collections.Generic;
using System.Drawing;
using Axis.Core.Contracts;

namespace CameraCompanion.Sites.ConfigurationSheet
{
    public class SiteSheetData
    {
        public SiteSheetData(string siteName, string productName, string productVersion, Image companyLogo)
        {
            Parameter.RequiresNotNullOrWhiteSpace(siteName, nameof(siteName));
            Parameter.RequiresNotNullOrWhiteSpace(productName, nameof(productName));
            Parameter.RequiresNotNullOrWhiteSpace(productVersion, nameof(productVersion));
            Parameter.RequiresNotNull(companyLogo, nameof(companyLogo));

            SiteName = siteName;
            ProductName = productName;
            ProductVersion = productVersion;
            CompanyLogo = companyLogo;
        }

        public string ProductName { get; }
        public string ProductVersion { get; }

        public Image CompanyLogo { get; }
        public string SiteName { get; }

        /// <summary>
        /// ConfigurationSheetBuilder appends a header row first, then one row per device.
        /// </summary>
        public IList<CameraSheetData> CameraSheetData { get; } = new List<CameraSheetData>();
        public IList<DeviceSheetData> NvrSheetData { get; } = new List<DeviceSheetData>();
    }
}
