using System;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    /// <summary>
    /// Applies changed image settings through the Ptz persister (see <see cref="PtzImageSettingsChangedHandler"/>).
    /// </summary>
    internal interface IPtzImageSettingsChangedHandler : IImageSettingsChangedHandler
    {
    }
}
