/*
 * Pairs a site Guid with an internet site's serialized form; both values are fixed at construction
 * and neither is checked.
 */
using System;

namespace CameraCompanion.Sites.InternetSites
{
public class InternetSiteSerializableData
{
public InternetSiteSerializableData(Guid siteId, InternetSiteSerializable internetSiteSerializable)
{
this.SiteId = siteId;
this.InternetSiteSerializable = internetSiteSerializable;
}
public Guid SiteId { get; }
public InternetSiteSerializable InternetSiteSerializable { get; }
}
}
