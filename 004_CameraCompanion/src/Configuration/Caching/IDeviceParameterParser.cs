/*
 * Declares parsing a device-level name-value response into T, using a request parameter list that
 * takes no video source.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace CameraCompanion.Configuration.Caching
{
    public interface IDeviceParameterParser<out T>
    {
        IReadOnlyList<string> RequestParameters { get; }

        T ParseValue(NameValueCollection parameterResponse);
    }
}
