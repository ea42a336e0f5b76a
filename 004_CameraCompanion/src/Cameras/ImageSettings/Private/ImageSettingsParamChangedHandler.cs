/*
 * Defines two closed forms of ImageSettingsChangedHandler, each exposed through its own interface.
 * One applies changes through the applier for IParamClientWrapper, the other through the applier
 * for the mechanical PTZ service. Neither adds behaviour; each constructor only passes its
 * dependencies to the base.
 */
using CameraCompanion.Wrappers.Vapix.Param;
using Axis.Core.DependencyInjection;
using Common.Mediating;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal class ParamImageSettingsChangedHandler : ImageSettingsChangedHandler<IParamClientWrapper>, IParamImageSettingsChangedHandler
    {
        public ParamImageSettingsChangedHandler(IImageSettingsApplier<IParamClientWrapper> imageSettingsApplier, IImageSettingsErrorHandler imageSettingsErrorHandler, IMediator mediator)
            : base(imageSettingsApplier, imageSettingsErrorHandler, mediator)
        {
        }
    }

    internal class PtzImageSettingsChangedHandler : ImageSettingsChangedHandler<CameraCompanion.LiveView.MechanicalPtz.IPtzService>, IPtzImageSettingsChangedHandler
    {
        public PtzImageSettingsChangedHandler(IImageSettingsApplier<CameraCompanion.LiveView.MechanicalPtz.IPtzService> imageSettingsApplier, IImageSettingsErrorHandler imageSettingsErrorHandler, IMediator mediator)
            : base(imageSettingsApplier, imageSettingsErrorHandler, mediator)
        {
        }
    }
}
