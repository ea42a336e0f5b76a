// Stand-in for the maker's Axis.Vapix.ActionRules API: an action's parameters by their VAPIX names.
namespace Axis.Vapix.ActionRules.Actions
{
    using System.Collections.Specialized;
    using System.Globalization;
    using Newtonsoft.Json;

    public abstract partial class Action
    {
        /// <summary>
        /// The action's parameters as the device lists them (stream_options, pre_duration,
        /// post_duration, storage_id, recording_group); a name the action lacks gives null.
        /// </summary>
        [JsonIgnore]
        public NameValueCollection Parameters
        {
            get
            {
                var parameters = new NameValueCollection();
                switch (this)
                {
                    case V1.RecordToLocalStorage local:
                        Add(parameters, local.StreamOptions, local.PreBuffer, local.PostBuffer, local.StorageId);
                        break;
                    case V1.RecordToLocalStorageUnlimited unlimited:
                        Add(parameters, unlimited.StreamOptions, unlimited.PreBuffer, unlimited.PostBuffer, unlimited.StorageId);
                        break;
                    case V2.RecordWithRecordingGroup group:
                        parameters["recording_group"] = group.RecordingGroupId;
                        break;
                }

                return parameters;
            }
        }

        private static void Add(NameValueCollection parameters, string streamOptions, int preBuffer, int postBuffer, string storageId)
        {
            parameters["stream_options"] = streamOptions;
            parameters["pre_duration"] = preBuffer.ToString(CultureInfo.InvariantCulture);
            parameters["post_duration"] = postBuffer.ToString(CultureInfo.InvariantCulture);
            parameters["storage_id"] = storageId;
        }
    }
}
