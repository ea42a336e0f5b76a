using System;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    /// <summary>
    /// Applies changed image settings through the Param persister (see <see cref="ParamImageSettingsChangedHandler"/>).
    /// </summary>
    internal interface IParamImageSettingsChangedHandler : IImageSettingsChangedHandler
    {
    }
}
