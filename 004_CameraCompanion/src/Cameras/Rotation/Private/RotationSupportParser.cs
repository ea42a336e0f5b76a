using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using CameraCompanion.Configuration.Caching;

namespace CameraCompanion.Cameras.Rotation.Private
{
    using Properties = Axis.Vapix.Parameters.Properties;

    /// <summary>
    /// A device supports rotation when Properties.Image.Rotation offers more than one rotation,
    /// the same list RotationService turns through.
    /// </summary>
    internal class RotationSupportParser : IDeviceParameterParser<bool>
    {
        private static readonly IReadOnlyList<string> RequestParametersInternal = new[] { Properties.Image.Rotation };

        public IReadOnlyList<string> RequestParameters => RequestParametersInternal;

        public bool ParseValue(NameValueCollection parameterResponse)
            => (parameterResponse[Properties.Image.Rotation] ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Count(r => r.Trim().Length > 0) > 1;
    }
}
