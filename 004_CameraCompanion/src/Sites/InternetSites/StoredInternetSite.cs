/*
 * Adds a Guid SiteId to an internet site. It is built either from an existing InternetSite, whose
 * collections are passed on as the same references, or from the serialized form through the base
 * mapping constructor.
 */
using System;

namespace CameraCompanion.Sites.InternetSites
{
public class StoredInternetSite : InternetSite
{
public StoredInternetSite(Guid siteId, InternetSite internetSite)
: base(internetSite.Id, internetSite.Version, internetSite.LocalVersion, internetSite.Name, internetSite.CreatedDate, internetSite.Cameras, internetSite.NonCameraDevices, internetSite.Certificates)
{
this.SiteId = siteId;
}
public StoredInternetSite(Guid siteId, InternetSiteSerializable internetSiteSerializable) :base(internetSiteSerializable)
{
this.SiteId = siteId;
}
public Guid SiteId { get; }
/// <summary>
/// Appends the SiteId to the base text.
/// </summary>
public override string ToString() => base.ToString() + " SiteId: " + SiteId;
}
}
