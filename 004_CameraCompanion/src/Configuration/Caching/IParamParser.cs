/*
 * Declares a parser that names the parameters to request for a video source and turns the response
 * collection into a T.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace CameraCompanion.Configuration.Caching
{
    public interface IParamParser<out T>
    {
        IReadOnlyList<string> GetRequestParameters(int videoSourceIndex);
        T ParseValue(NameValueCollection parameterResponse, int videoSourceIndex);
    }
}
