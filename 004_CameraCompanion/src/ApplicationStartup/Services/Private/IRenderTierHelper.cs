namespace CameraCompanion.ApplicationStartup.Services.Private
{
    /// <summary>
    /// The members of <see cref="RenderTierHelper"/> that its callers use.
    /// </summary>
    internal interface IRenderTierHelper
    {
        int? GetRenderCapabilityTier();
    }
}
