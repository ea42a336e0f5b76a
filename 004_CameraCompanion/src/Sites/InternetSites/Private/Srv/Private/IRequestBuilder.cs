/*
 * Declares building the SRV request for a host name.
 */
namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private {
    internal interface IRequestBuilder {
        Request GetSrvRequest(string hostName);
    }
}
