/*
 * Holds the CGI paths for the NVR device create, update, delete and list requests, plus the query
 * parameter names they use; NvrDeviceRequestBuilder imports these statically.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.ShareOperations
{
    internal class NvrDeviceRequestConstants
    {
        public const string CreateDeviceCgiPath = "/axis-cgi/nvr/device/create.cgi";
        public const string UpdateDeviceCgiPath = "/axis-cgi/nvr/device/update.cgi";
        public const string DeleteDeviceCgiPath = "/axis-cgi/nvr/device/delete.cgi";
        public const string ListDevicesCgiPath = "/axis-cgi/nvr/device/list.cgi";

        public const string MacParameterName = "mac";
        public const string EnabledParameterName = "enabled";
        public const string DescriptionParameterName = "description";
    }
}
