/*
 * Supplies the camera parameter paths that hold the text overlay settings. The text, date and
 * clock switches, the overlay string and the background colour are looked up per image by
 * ImageIndex. The date format switch, the date format and the time format are single paths that do
 * not depend on the image. GetAllParameterPaths returns all eight paths, and its image source
 * argument is not used.
 */
using System.Collections.Generic;
using Axis.Vapix;
using Axis.Vapix.Parameters;
using Image = Axis.Vapix.Parameters.Image;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    internal class OverlayParameterPaths : IOverlayParameterPaths, IImageSettingsParameterPaths
    {
        public IReadOnlyList<string> GetAllParameterPaths(ImageIndex imageIndex, ImageSourceIndex imageSourceIndex)
        {
            return new List<string>
                {
                    GetShowTextParameterPath(imageIndex),
                    GetOverlayTextParameterPath(imageIndex),
                    GetShowDateParameterPath(imageIndex),
                    GetCustomDateFormatEnabledParameterPath(),
                    GetDateFormatParameterPath(),
                    GetShowTimeParameterPath(imageIndex),
                    GetTimeFormatParameterPath(),
                    GetBackgroundColorParameterPath(imageIndex)
                }
                .AsReadOnly();
        }

        public string GetShowTextParameterPath(ImageIndex imageIndex)
        {
            // ImageIndex is cast and used as is, with no offset, unlike the focus and zoom paths,
            // which add one to their index.
            return Image.I((int) imageIndex).Text.TextEnabled;
        }

        public string GetOverlayTextParameterPath(ImageIndex imageIndex)
        {
            return Image.I((int) imageIndex).Text.String;
        }

        public string GetShowDateParameterPath(ImageIndex imageIndex)
        {
            return Image.I((int) imageIndex).Text.DateEnabled;
        }

        public string GetCustomDateFormatEnabledParameterPath()
        {
            return Image.OwnDateFormatEnabled;
        }

        public string GetDateFormatParameterPath()
        {
            return Image.OwnDateFormat;
        }

        public string GetShowTimeParameterPath(ImageIndex imageIndex)
        {
            return Image.I((int) imageIndex).Text.ClockEnabled;
        }

        public string GetTimeFormatParameterPath()
        {
            return Image.TimeFormat;
        }

        public string GetBackgroundColorParameterPath(ImageIndex imageIndex)
        {
            return Image.I((int) imageIndex).Text.BGColor;
        }
    }
}
