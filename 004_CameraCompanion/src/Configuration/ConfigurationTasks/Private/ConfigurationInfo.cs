/*
 * Bundles one camera with its record configuration, storage configuration and stream profiles into
 * a single object. The constructor rejects null for any of the four arguments. The setters are
 * private and nothing here calls them after construction, so readers can rely on all four
 * references being non-null.
 */
using System.Collections.Generic;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using Axis.Core.Contracts;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    internal class ConfigurationInfo
    {
        public ConfigurationInfo(Camera camera, RecordConfigurationInfo recordInfo, StorageConfigurationInfo storageInfo, IEnumerable<StreamProfile> streamProfiles)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(recordInfo, nameof(recordInfo));
            Parameter.RequiresNotNull(storageInfo, nameof(storageInfo));
            Parameter.RequiresNotNull(streamProfiles, nameof(streamProfiles));

            Camera = camera;
            RecordInfo = recordInfo;
            StorageInfo = storageInfo;
            StreamProfiles = streamProfiles;
        }

        public Camera Camera { get; private set; }

        public RecordConfigurationInfo RecordInfo { get; private set; }

        public StorageConfigurationInfo StorageInfo { get; private set; }

        /// <summary>
        /// Holds the reference passed in. A lazily evaluated sequence is evaluated again each time
        /// a consumer enumerates it.
        /// </summary>
        public IEnumerable<StreamProfile> StreamProfiles { get; private set; }
    }
}
