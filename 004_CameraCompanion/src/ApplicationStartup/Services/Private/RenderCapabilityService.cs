/*
 * Decides whether hardware rendering and WPF dewarping are supported, and caches each answer in a
 * Lazy. Hardware rendering needs render tier 2 or higher. Dewarping also needs pixel shader 3.0
 * support. When WPF reports a tier change, both Lazies are replaced, so the next read computes the
 * answers again.
 */
using System;
using System.Windows.Media;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Media.Video;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
    [SingleInstance]
    internal class RenderCapabilityService : IRenderCapabilityService
    {
        private const int ShaderMajorVersionSupportRequirement = 3;
        private const int ShaderMinorVersionSupportRequirement = 0;
        private const int RenderTierSupportRequirement = 2;
        private readonly IRenderTierHelper renderTierHelper;
        private Lazy<bool> isWPFDewarpSupported;
        private Lazy<bool> isHardwareRenderingSupported;

        public RenderCapabilityService(IRenderTierHelper renderTierHelper)
        {
            this.renderTierHelper = renderTierHelper;
            isHardwareRenderingSupported = new Lazy<bool>(IsRenderTierRequirementMet);
            isWPFDewarpSupported = new Lazy<bool>(WPFDewarpSupported);
            // The handler is attached to a static WPF event, so it fires for this instance
            // whenever the tier changes.
            RenderCapability.TierChanged += RenderCapabilityTierChanged;
        }

        public bool IsHardwareRenderingSupported => isHardwareRenderingSupported.Value;

        public bool IsWPFDewarpSupported => isWPFDewarpSupported.Value;

        private bool IsRenderTierRequirementMet()
        {
            var currentTier = renderTierHelper.GetRenderCapabilityTier();
            // currentTier is a nullable int. If the helper returns null, the lifted comparison
            // gives false, so hardware rendering counts as unsupported. For example, tier 1 gives
            // false and tier 2 gives true.
            var meetsRequirement = currentTier >= RenderTierSupportRequirement;
            Log.Info($"Render tier requirement met: {meetsRequirement}, rendering tier = {currentTier}");
            return meetsRequirement;
        }

        private bool WPFDewarpSupported()
        {
            var renderCapabilityTier = RenderCapability.IsPixelShaderVersionSupported(ShaderMajorVersionSupportRequirement, ShaderMinorVersionSupportRequirement);
            Log.Info($"Pixel shader {ShaderMajorVersionSupportRequirement}.{ShaderMinorVersionSupportRequirement} supported = {renderCapabilityTier}");
            // Reading IsHardwareRenderingSupported here also forces the hardware Lazy, so
            // computing the dewarp answer can log both checks.
            return IsHardwareRenderingSupported && renderCapabilityTier;
        }

        private void RenderCapabilityTierChanged(object sender, EventArgs e)
        {
            Log.Info("Render capability tier changed");
            // New Lazies are created rather than values recomputed now, so the work happens on the
            // next read.
            isHardwareRenderingSupported = new Lazy<bool>(IsRenderTierRequirementMet);
            isWPFDewarpSupported = new Lazy<bool>(WPFDewarpSupported);
        }
    }
}
