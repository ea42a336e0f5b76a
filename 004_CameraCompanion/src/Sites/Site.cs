using System;
using System.Globalization;

namespace CameraCompanion.Sites
{
    /// <summary>
    /// A site: a named group of cameras and recorders with its own settings. InternetId is the id
    /// of its cloud copy, null for a site that only exists on this computer.
    /// </summary>
    public class Site
    {
        public Site(string name, Guid id, string internetId, long? internetVersion)
        {
            Name = name;
            Id = id;
            InternetId = internetId;
            InternetVersion = internetVersion;
        }

        public string Name { get; }

        public Guid Id { get; }

        public string InternetId { get; }

        public long? InternetVersion { get; set; }

        public bool IsInternetSite => !string.IsNullOrEmpty(InternetId);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1}, internet id: {2})", Name, Id, InternetId);
        }
    }
}
