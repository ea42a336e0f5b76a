namespace NorraRia.Inventory
{
    // The response status here are endpoint agnostic
    // more statuses are to be added as well as specific endpoint responses
    public enum ResponseStatus
    {
        /// <summary>
        /// Indicates and undefined (or unknown) response type
        /// </summary>
        /// <remarks>
        /// If this status is to be returned, when due diligence is performed to look up for its status.
        /// These cases include HTTP, GRPC etc
        /// </remarks>
        Unknown,

        /// <summary>
        /// Indicates an unauthorized response
        /// </summary>
        Unauthorized,

        /// <summary>
        /// Indicates a request that an API can't process. e.g. invalid input
        /// </summary>
        BadRequest,

        /// <summary>
        /// Indicates an error specific to user's reach beyond maximum allowed number of folders.
        /// </summary>
        MaxFoldersReached,

        /// <summary>
        /// Indicates an error where the folder is not found or user does not have access to that folder.
        /// </summary>
        NotFound,

        /// <summary>
        /// Indicates an error where we have an unknown error status OR
        /// we get a status for which we have not implemented something
        /// </summary>
        UnexpectedStatusCode,

        /// <summary>
        /// Indicates a network level error where the client failed to communicate with the remote host
        /// </summary>
        NetworkError,

        /// <summary>
        /// Indicates that while the network packet was successfully delivered to the device it could not be
        /// forwarded to the destination host, or a timeout occurred while forwarding to the destination host
        /// 
        /// This status is sometimes also returned when wrong device certificates are uploaded.
        /// When no device certificates are uploaded AND the device has backend certificates configured, we expect
        /// the device to support batch based certificates.
        /// </summary>
        ProtocolError,

        /// <summary>
        /// Indicates that a request to the device had invalid credentials.
        /// </summary>
        PreconditionFailed,

        /// <summary>
        /// Indicates that a resource operation was attempted that is not supported by the device.
        /// </summary>
        Conflict,

        /// <summary>
        /// Indicates that this request is Ok
        /// </summary>
        Ok,
    }
}
