/*
 * Builds the parameter path strings for privacy mask settings. Most paths are under an image's
 * Overlay.MaskWindows group, and a few are global property paths. GetAllParameterPaths collects
 * every path needed to read the whole group in one go. The per-mask getters address a single
 * window by image and mask index.
 */
using System.Collections.Generic;
using Axis.Vapix.Parameters;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    internal class PrivacyMaskParameterPaths : IPrivacyMaskParameterPaths
    {
        /// <summary>
        /// The M_All entries stand for every mask window's property at once, so the list does not
        /// grow with the number of windows. Both the global and the per-image resolution paths are
        /// requested, and the color path is the same one GetColorParameterPath returns.
        /// </summary>
        public IReadOnlyList<string> GetAllParameterPaths(ImageIndex imageIndex, ImageSourceIndex imageSourceIndex)
            => new List<string>()
            {
                GetColorParameterPath(imageIndex),
                GetResolutionParameterPath(),
                GetResolutionParameterPath(imageIndex),
                GetMaxNumberOfPrivacyMasksParameterPath(),
                GetIsPrivacyMaskSupportedThroughSeparateCgiParameterPath(),
                Image.I((int)imageIndex).Overlay.MaskWindows.M_All.Enabled,
                Image.I((int)imageIndex).Overlay.MaskWindows.M_All.Name,
                Image.I((int)imageIndex).Overlay.MaskWindows.M_All.Width,
                Image.I((int)imageIndex).Overlay.MaskWindows.M_All.Height,
                Image.I((int)imageIndex).Overlay.MaskWindows.M_All.XPos,
                Image.I((int)imageIndex).Overlay.MaskWindows.M_All.YPos
            }.AsReadOnly();

        public string GetColorParameterPath(ImageIndex imageIndex)
            => Image.I((int)imageIndex).Overlay.MaskWindows.Color;

        public string GetResolutionParameterPath()
            => Axis.Vapix.Parameters.Properties.Image.Resolution;
        /// <summary>
        /// This overload gives the resolution of one image, while the parameterless one gives the
        /// global image resolution property.
        /// </summary>
        public string GetResolutionParameterPath(ImageIndex imageIndex)
            => Axis.Vapix.Parameters.Properties.Image.I((int)imageIndex).Resolution;

        /// <summary>
        /// Both enums are cast to int to select the image group and the mask subgroup.
        /// </summary>
        public string GetNameParameterPath(ImageIndex imageIndex, MaskIndex maskIndex)
            => Image.I((int)imageIndex).Overlay.MaskWindows.M((int)maskIndex).Name;

        public string GetIsEnabledParameterPath(ImageIndex imageIndex, MaskIndex maskIndex)
            => Image.I((int)imageIndex).Overlay.MaskWindows.M((int)maskIndex).Enabled;

        public string GetXPositionParameterPath(ImageIndex imageIndex, MaskIndex maskIndex)
            => Image.I((int)imageIndex).Overlay.MaskWindows.M((int)maskIndex).XPos;

        public string GetYPositionParameterPath(ImageIndex imageIndex, MaskIndex maskIndex)
            => Image.I((int)imageIndex).Overlay.MaskWindows.M((int)maskIndex).YPos;

        public string GetWidthParameterPath(ImageIndex imageIndex, MaskIndex maskIndex)
            => Image.I((int)imageIndex).Overlay.MaskWindows.M((int)maskIndex).Width;

        public string GetHeightParameterPath(ImageIndex imageIndex, MaskIndex maskIndex)
            => Image.I((int)imageIndex).Overlay.MaskWindows.M((int)maskIndex).Height;

        public string GetMaxNumberOfPrivacyMasksParameterPath()
            => Axis.Vapix.Parameters.Properties.PrivacyMask.MaxNbrOfPrivacyMasks;

        /// <summary>
        /// Property path that reports whether privacy masks are handled through a separate CGI.
        /// </summary>
        public string GetIsPrivacyMaskSupportedThroughSeparateCgiParameterPath()
            => Axis.Vapix.Parameters.Properties.PrivacyMask.PrivacyMask;
    }
}
