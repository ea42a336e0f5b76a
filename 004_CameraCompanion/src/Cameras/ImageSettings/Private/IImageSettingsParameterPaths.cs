/*
 * Lists every parameter path of a settings group for one image and image source.
 */
using System.Collections.Generic;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal interface IImageSettingsParameterPaths
    {
        IReadOnlyList<string> GetAllParameterPaths(ImageIndex imageIndex, ImageSourceIndex imageSourceIndex);
    }
}
