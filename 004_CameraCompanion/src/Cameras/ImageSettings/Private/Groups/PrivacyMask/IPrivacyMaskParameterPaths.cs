/*
 * Declares lookup of privacy mask parameter paths. The name, enabled flag, X, Y, width and height
 * of a mask window take both an image index and a mask index. Color takes only the image index.
 * Resolution has overloads with and without an image index. The maximum mask count and the
 * separate-CGI support flag take no index.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    internal interface IPrivacyMaskParameterPaths : IImageSettingsParameterPaths
    {
        string GetColorParameterPath(ImageIndex imageIndex);

        string GetResolutionParameterPath();

        string GetResolutionParameterPath(ImageIndex imageIndex);

        string GetNameParameterPath(ImageIndex imageIndex, MaskIndex maskIndex);

        string GetIsEnabledParameterPath(ImageIndex imageIndex, MaskIndex maskIndex);

        string GetXPositionParameterPath(ImageIndex imageIndex, MaskIndex maskIndex);

        string GetYPositionParameterPath(ImageIndex imageIndex, MaskIndex maskIndex);

        string GetWidthParameterPath(ImageIndex imageIndex, MaskIndex maskIndex);

        string GetHeightParameterPath(ImageIndex imageIndex, MaskIndex maskIndex);

        string GetMaxNumberOfPrivacyMasksParameterPath();

        string GetIsPrivacyMaskSupportedThroughSeparateCgiParameterPath();
    }
}
