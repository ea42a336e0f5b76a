/*
 * Models an internet site as an object whose values, except its local version, are fixed once
 * built, together with the XML-serializable form it can be built from. The serializable
 * constructor maps each serialized camera (with its HTTPS settings and links), each non-camera
 * device and each certificate into its domain type. It then passes everything to the main
 * constructor, so both paths run the same checks.
 */
using Axis.Core.Contracts;
using CameraCompanion.SecurityMode;
using Common.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Sites.InternetSites.Models;

namespace CameraCompanion.Sites.InternetSites
{
public class InternetSite
{
public InternetSite(string id, long version, long localVersion, string name, DateTime createdDate, IEnumerable<InternetCamera> cameras, IEnumerable<NonCameraDevice> nonCameraDevices, IEnumerable<CertificateInfo> certificates)
{
// Preconditions: id and name must hold non-whitespace text, both versions must be zero or more,
// and the three collections must be non-null; empty collections are accepted.
Parameter.RequiresNotNullOrWhiteSpace(id);
Parameter.Requires(version >= 0);
Parameter.Requires(localVersion >= 0);
Parameter.RequiresNotNullOrWhiteSpace(name);
Parameter.RequiresNotNull(cameras);
Parameter.RequiresNotNull(nonCameraDevices);
Parameter.RequiresNotNull(certificates);
this.Id = id;
this.Version = version;
this.LocalVersion = localVersion;
this.Name = name;
this.CreatedDate = createdDate;
// The collections are stored as the references passed in, so a caller that keeps and changes a
// mutable collection changes this site's contents too.
this.Cameras = cameras;
this.NonCameraDevices = nonCameraDevices;
this.Certificates = certificates;
}
/// <summary>
/// The serialized Cameras list has no default value, unlike the other two lists, so it must be set.
/// Each ToList call fills its list once here, before the checks in the main constructor run.
/// </summary>
public InternetSite(InternetSiteSerializable internetSiteSerializable)
: this(internetSiteSerializable.Id,
internetSiteSerializable.Version,
internetSiteSerializable.LocalVersion,
internetSiteSerializable.Name,
internetSiteSerializable.CreatedDate,
internetSiteSerializable.Cameras.List.Select(c => new InternetCamera(c.SerialNumber, c.Name, c.VideoSourceIndex, c.ManualAddress, c.ManualPort, new HttpsConfiguration(c.HttpsConfiguration), c.HostName, c.LocalAddress, c.LocalPort, c.ExternalAddress, c.ExternalPort, c.Links.Select(l => l.ToCameraLink()).ToList())).ToList(),
internetSiteSerializable.NonCameraDevices.List.Select(nonCameraDevice => new NonCameraDevice(nonCameraDevice)).ToList(),
internetSiteSerializable.CertificateList.List.Select(cert => new CertificateInfo(cert)).ToList())
{
}
public string Id { get; }
public string Name { get; }
public long Version { get; }
/// <summary>
/// LocalVersion is the only settable property, so it alone can change after construction.
/// </summary>
public long LocalVersion { get; set; }
public DateTime CreatedDate { get; }
public IEnumerable<InternetCamera> Cameras { get; }
public IEnumerable<NonCameraDevice> NonCameraDevices { get; }
public IEnumerable<CertificateInfo> Certificates { get; }
/// <summary>
/// Counts and then lists serial numbers, which enumerates Cameras and NonCameraDevices twice each;
/// certificates are left out.
/// </summary>
public override string ToString() => this.Name + ", Id: " + Id + ", version: " + Version + ", local version: " + LocalVersion +
                                        ", Camera count: " + Cameras.Count() + ", Cameras: " + string.Join(",", Cameras.Select(c => c.SerialNumber)) +
                                        ", NonCameraDevices count: " + NonCameraDevices.Count() +
                                        ", NonCameraDevices: " + string.Join(",", NonCameraDevices.Select(c => c.SerialNumber));
}
/// <summary>
/// XmlSerializer maps this class to and from an "InternetSite" root element with one child element
/// per property.
/// </summary>
[Serializable()]
[XmlRoot("InternetSite")]
public class InternetSiteSerializable
{
[XmlElement("Id")] public string Id { get; set; }
[XmlElement("Name")] public string Name { get; set; }
[XmlElement("Version")] public long Version { get; set; }
[XmlElement("LocalVersion")] public long LocalVersion { get; set; }
[XmlElement("CreatedDate")] public DateTime CreatedDate { get; set; }
[XmlElement("Cameras")] public SerializableList<InternetCameraSerializable> Cameras { get; set; }
/// <summary>
/// Uses the invariant culture so version numbers format the same on every machine; collections are
/// not included.
/// </summary>
public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Id: {0}, Name: {1}, Version: {2}, LocalVersion: {3}",
Id, Name, Version, LocalVersion);
/// <summary>
/// When the XML has no such element, the initializer leaves an empty list instead of null, so the
/// mapping constructor can still enumerate it.
/// </summary>
[XmlElement("NonCameraDevices")] public SerializableList<InternetNonCameraDevice> NonCameraDevices { get; set; } = new SerializableList<InternetNonCameraDevice>();
[XmlElement("CertificateList")] public SerializableList<InternetCertificateInfo> CertificateList { get; set; } = new SerializableList<InternetCertificateInfo>();
}
}
