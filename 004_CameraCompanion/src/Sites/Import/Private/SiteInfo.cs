/*
 * Holds the result of reading a site file: a non-blank site name, the file's version, and the
 * imported cameras and recorders. The constructor rejects null for every argument. It stores the
 * given collection references directly rather than building new ones.
 */
using System;
using System.Collections.Generic;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.NonCameraDevices;

namespace CameraCompanion.Sites.Import.Private
{
    internal class SiteInfo
    {
        public SiteInfo(string siteName, Version fileVersion, IEnumerable<StoredCamera> cameras, IEnumerable<NonCameraDevice> recorders)
        {
            Parameter.RequiresNotNullOrWhiteSpace(siteName, nameof(siteName));
            Parameter.RequiresNotNull(fileVersion, nameof(fileVersion));
            Parameter.RequiresNotNull(cameras, nameof(cameras));
            Parameter.RequiresNotNull(recorders, nameof(recorders));

            SiteName = siteName;
            FileVersion = fileVersion;
            Cameras = cameras;
            Recorders = recorders;
        }

        public string SiteName { get; }
        public Version FileVersion { get; }
        public IEnumerable<StoredCamera> Cameras { get; }
        public IEnumerable<NonCameraDevice> Recorders { get; }
    }
}
