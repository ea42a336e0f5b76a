/*
 * Maps an image source to the camera parameter paths that hold its zoom and focus limits.
 * GetAllParameterPaths returns all four paths. Its image index argument is not used, because these
 * limits depend only on the image source.
 */
using System.Collections.Generic;
using Axis.Vapix;
using static Axis.Vapix.Parameters.PTZ;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.FocusAndZoom
{
    internal class FocusAndZoomParameterPaths : IFocusAndZoomParameterPaths, IImageSettingsParameterPaths
    {
        public IReadOnlyList<string> GetAllParameterPaths(ImageIndex imageIndex, ImageSourceIndex imageSourceIndex)
        {
            return new List<string>
                {
                    GetMaxZoomParameterPath(imageSourceIndex),
                    GetMinZoomParameterPath(imageSourceIndex),
                    GetMaxFocusParameterPath(imageSourceIndex),
                    GetMinFocusParameterPath(imageSourceIndex)
                }
                .AsReadOnly();
        }

        public string GetMaxZoomParameterPath(ImageSourceIndex imageSourceIndex)
        {
            // The index is offset by one before the lookup, so image source value 0 reads its
            // limits under L(1) and value 1 under L(2). All four paths use the same offset and
            // must stay in step.
            return Limit.L((int) imageSourceIndex+1).MaxZoom;
        }

        public string GetMinZoomParameterPath(ImageSourceIndex imageSourceIndex)
        {
            return Limit.L((int) imageSourceIndex+1).MinZoom;
        }

        public string GetMaxFocusParameterPath(ImageSourceIndex imageSourceIndex)
        {
            return Limit.L((int) imageSourceIndex+1).MaxFocus;
        }

        public string GetMinFocusParameterPath(ImageSourceIndex imageSourceIndex)
        {
            return Limit.L((int) imageSourceIndex+1).MinFocus;
        }
    }
}
