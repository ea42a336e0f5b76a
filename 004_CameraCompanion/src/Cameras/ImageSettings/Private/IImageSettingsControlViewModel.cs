/*
 * Requires each image settings control view model to expose a read-only title.
 */
using System.Reactive.Subjects;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal interface IImageSettingsControlViewModel
    {
        string Title { get; }
    }
}
