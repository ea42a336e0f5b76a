/*
 * Declares parsing of a name-value parameter response into T for a video source, with the request
 * parameters listed per video source.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace CameraCompanion.Configuration.Caching
{
    public interface ICameraParameterParser<out T>
    {
        IReadOnlyList<string> GetRequestParameters(uint videoSourceIndex);

        T ParseValue(NameValueCollection parameterResponse, uint videoSourceIndex);
    }
}
