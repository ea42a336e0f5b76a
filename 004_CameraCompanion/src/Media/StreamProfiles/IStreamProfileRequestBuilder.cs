using System.Collections.Generic;
using System.Collections.Specialized;

namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// Service responsible for constructing the requests for all stream profile-related 
    /// operations.
    /// </summary>
    public interface IStreamProfileRequestBuilder
    {
        /// <summary>
        /// Build request for when adding a new stream profile.
        /// </summary>
        /// <param name="serialNumber">The serial number of the device where to apply the profiles</param>
        /// <param name="profile">The profile to add.</param>
        /// <returns>The collection of maps with individual arguments as values for each key.</returns>
        NameValueCollection MakeAddStreamProfileRequest(string serialNumber, StreamProfile profile);

        /// <summary>
        /// Build request for when listing stream profiles only to make a parsable mapping between 
        /// stream profile names and their parameters.
        /// </summary>
        /// <returns>A request that when evaluated is a list of all stream profiles.</returns>
        IList<string> MakeListStreamProfileParametersRequest();

        /// <summary>
        /// Build request for when updating a stream profile
        /// </summary>
        /// <param name="serialNumber">The serial number of the device where to update the profile</param>
        /// <param name="profile">The profile to update.</param>
        /// <returns>The collection of maps with individual arguments as values for each key.</returns>
        NameValueCollection MakeUpdateStreamProfileRequest(string serialNumber, StreamProfile profile);

        /// <summary>
        /// Builds the Parameters value of a profile, as '&amp;'-joined key=value pairs from
        /// StreamProfileStrings.
        /// </summary>
        string BuildStreamProfileParameters(string serialNumber, StreamProfile profile);
        /// <summary>
        /// Builds the same value when only the profile name is known.
        /// </summary>
        string BuildStreamProfileParameters(string serialNumber, string streamProfileName);
    }
}
