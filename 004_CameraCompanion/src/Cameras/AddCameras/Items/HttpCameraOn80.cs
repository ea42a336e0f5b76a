namespace CameraCompanion.Cameras.AddCameras.Items
{
    /// <summary>
    /// A camera reached over HTTP on its default port; an address on this port is shown without the port.
    /// </summary>
    internal static class HttpCameraOn80
    {
        public const uint Port = 80;
    }

    /// <summary>
    /// A camera reached over HTTPS on its default port; an address on this port is shown without the port.
    /// </summary>
    internal static class HttpsCameraOn443
    {
        public const uint Port = 443;
    }
}
