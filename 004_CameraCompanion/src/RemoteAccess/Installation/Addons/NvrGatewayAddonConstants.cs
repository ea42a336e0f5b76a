/*
 * Exposes one fixed add-on identifier string as a static read-only property.
 */
namespace CameraCompanion.RemoteAccess.Installation.Addons
{
    public static class NvrGatewayAddonConstants
    {
        public static string AddonId => "axis-sultangateway"; 
    }
}
