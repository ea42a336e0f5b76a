using Axis.Core.DependencyInjection;
using CameraCompanion.Sites.InternetSites.Models;
using Common.Settings;
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Sites.InternetSites.Private
{
    /// <summary>
    /// Keeps the current site's cloud site data in <see cref="IInternetSiteSetting"/>. The setting is
    /// per site, so the list form holds the current site's entry only.
    /// </summary>
    [SingleInstance]
    internal class InternetSiteSettingService : IInternetSiteSettingService
    {
        private readonly IInternetSiteSetting internetSiteSetting;
        private readonly ICurrentSettingsGroupSetting currentSettingsGroupSetting;

        public InternetSiteSettingService(IInternetSiteSetting internetSiteSetting, ICurrentSettingsGroupSetting currentSettingsGroupSetting)
        {
            this.internetSiteSetting = internetSiteSetting;
            this.currentSettingsGroupSetting = currentSettingsGroupSetting;
        }

        public InternetSite GetInternetSite()
        {
            var serializable = internetSiteSetting.Value;
            return serializable == null ? null : new InternetSite(serializable);
        }

        public IEnumerable<StoredInternetSite> GetInternetSites()
        {
            var serializable = internetSiteSetting.Value;
            return serializable == null
                ? Enumerable.Empty<StoredInternetSite>()
                : new[] { new StoredInternetSite(currentSettingsGroupSetting.Value.Id, serializable) };
        }

        public void SetInternetSite(InternetSite internetSite)
        {
            internetSiteSetting.Value = internetSite == null ? null : ToSerializable(internetSite);
        }

        public void SetInternetSites(IEnumerable<StoredInternetSite> storedInternetSites)
        {
            var current = storedInternetSites.FirstOrDefault(s => s.SiteId == currentSettingsGroupSetting.Value.Id);
            if (current != null)
                SetInternetSite(current);
        }

        private static InternetSiteSerializable ToSerializable(InternetSite site)
        {
            return new InternetSiteSerializable
            {
                Id = site.Id,
                Name = site.Name,
                Version = site.Version,
                LocalVersion = site.LocalVersion,
                CreatedDate = site.CreatedDate,
                Cameras = new SerializableList<InternetCameraSerializable>(site.Cameras.Select(ToSerializable)),
                NonCameraDevices = new SerializableList<InternetNonCameraDevice>(site.NonCameraDevices.Select(d => new InternetNonCameraDevice(d))),
                CertificateList = new SerializableList<InternetCertificateInfo>(site.Certificates.Select(c => new InternetCertificateInfo(c.SerialNumber, c.Thumbprint))),
            };
        }

        private static InternetCameraSerializable ToSerializable(InternetCamera camera)
        {
            var serializable = new InternetCameraSerializable
            {
                SerialNumber = camera.SerialNumber,
                Name = camera.Name,
                VideoSourceIndex = camera.VideoSource,
                HostName = camera.HostName,
                LocalAddress = camera.LocalAddress,
                LocalPort = camera.LocalPort,
                ExternalAddress = camera.ExternalAddress,
                ExternalPort = camera.ExternalPort,
                ManualAddress = camera.ManualAddress,
                ManualPort = camera.ManualPort,
                HttpsConfiguration = camera.HttpsConfiguration.ToSerializable(),
            };
            foreach (var link in camera.CameraLinks)
                serializable.Links.Add(link.ToSerializable());
            return serializable;
        }
    }
}
