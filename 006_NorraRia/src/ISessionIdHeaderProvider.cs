using System.Collections.Generic;

namespace NorraRia
{
    /// <summary>
    ///     Provides additional HTTP headers to be used in all Connect endpoints for debug purposes
    /// </summary>
    public interface ISessionIdHeaderProvider
    {
        ///<summary>
        ///     Provides a custom HTTP header with the same value used throughout the session
        ///</summary>
        ///<returns>
        ///     <see cref="System.Collections.Generic.KeyValuePair{Key,Value}" />
        ///     where the key represents the name of the header to be added and the value is the 
        ///     value of the header
        ///</returns>
        KeyValuePair<string, string>? GetHeader();
    }
}
