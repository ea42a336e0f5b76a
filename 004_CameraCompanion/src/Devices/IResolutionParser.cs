using Axis.Vapix.Parameters;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Media.StreamProfiles;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System;

namespace CameraCompanion.Devices
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Private.ResolutionParser"/> that its callers use.
    /// </summary>
    public interface IResolutionParser
    {
        IReadOnlyList<string> RequestParameters { get; }

        int ParseValue(NameValueCollection parameterResponse);
    }
}
