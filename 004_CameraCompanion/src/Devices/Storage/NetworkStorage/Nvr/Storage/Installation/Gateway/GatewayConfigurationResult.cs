namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway
{
    public enum GatewayConfigurationResult
    {
        Success,
        Failed
    }
}
