/*
 * Adapts an injected factory delegate to the provider interface, so each Create call produces a
 * selection service for the given dewarping transform by invoking that delegate with it.
 */
using AxisVideoTransformLib;
using CameraCompanion.Common.Service;
using System;

namespace CameraCompanion.Media.ViewModes.Private
{
    class ViewModeSelectionServiceProvider : IProvider<IDewarpingTransform, IViewModeSelectionService>
    {
        private readonly Func<IDewarpingTransform, IViewModeSelectionService> provider;

        public ViewModeSelectionServiceProvider( Func<IDewarpingTransform, IViewModeSelectionService> provider )
        {
            this.provider = provider;
        }

        public IViewModeSelectionService Create(IDewarpingTransform transform)
        {
            return provider.Invoke( transform );
        }
    }
}
