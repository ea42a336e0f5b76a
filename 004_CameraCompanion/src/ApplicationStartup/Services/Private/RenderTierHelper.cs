/*
 * Reads WPF's rendering tier as a small integer, and returns null if the type fails to load.
 */
using System;
using System.Windows.Media;
using Axis.Core.Logging;
using CameraCompanion.Media.Video;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
    internal class RenderTierHelper : IRenderTierHelper
    {
        public int? GetRenderCapabilityTier()
        {
            try
            {
                // The tier sits in the high word of RenderCapability.Tier, so shifting right by 16
                // turns 0x00020000 into 2.
                var currentTier = RenderCapability.Tier >> 16;
                Log.Debug("RenderCapabilityTier - Tier: {0}", currentTier);
                return currentTier;
            }
            catch (TypeLoadException ex)
            {
                Log.Error("Exception caught in RenderCapabilityTier, returning null: {0}", ex);
            }
            // Null is reached only after a TypeLoadException, and RenderCapabilityService treats
            // null as not meeting its tier requirement.
            return null;
        }
    }
}
