/*
 * Exposes brush key strings as static properties. Each getter returns a literal identical to its
 * own property name, so callers can refer to a key through a compile-checked member instead of
 * retyping the text. Nothing is stored, and every read returns the same literal. A new entry needs
 * its literal spelled exactly like the key it names, because callers receive only the string.
 */
using System.Diagnostics.CodeAnalysis;

namespace CameraCompanion.Themes
{
    [ExcludeFromCodeCoverage]
    public static class Brushes
    {
        /// <summary>
        /// Each property stands alone, so the order of entries here has no effect on anything.
        /// </summary>
        public static string ApplicationBackgroundBrush => "ApplicationBackgroundBrush";

        public static string SwitchSiteBackgroundBrush => "SwitchSiteBackgroundBrush";

        public static string WorkspaceBarTextBrush => "WorkspaceBarTextBrush";

        /// <summary>
        /// First of the LightToolBarControls family; its hover and selected variants follow further
        /// down as LightToolBarControlsHoverBrush and LightToolBarControlsSelectedBrush.
        /// </summary>
        public static string LightToolBarControlsBrush => "LightToolBarControlsBrush";

        public static string HoverBrush => "HoverBrush";

        public static string SelectionBrush => "SelectionBrush";

        public static string TopBarBrush => "TopBarBrush";

        public static string StatusBackgroundBrush => "StatusBackgroundBrush";

        public static string PlaybackStatusBorderBrush => "PlaybackStatusBorderBrush";

        /// <summary>
        /// CameraSelectionBrush is a different string from the general SelectionBrush above, so
        /// swapping one for the other changes which key a caller asks for.
        /// </summary>
        public static string CameraSelectionBrush => "CameraSelectionBrush";

        public static string CameraThumbnailLabelBackgroundBrush => "CameraThumbnailLabelBackgroundBrush";

        /// <summary>
        /// This entry and the next drop the Brush suffix. The returned text still equals the
        /// property name exactly, so don't append the suffix when matching.
        /// </summary>
        public static string LightControlSelectedBackground => "LightControlSelectedBackground";

        public static string LightControlHoverBackground => "LightControlHoverBackground";

        /// <summary>
        /// VolumeControlFilled and VolumeControlEmpty also lack the suffix and come as a pair for
        /// the two states.
        /// </summary>
        public static string VolumeControlFilled => "VolumeControlFilled";

        public static string VolumeControlEmpty => "VolumeControlEmpty";

        public static string NextCameraBackgroundBrush => "NextCameraBackgroundBrush";

        public static string LightToolBarControlsHoverBrush => "LightToolBarControlsHoverBrush";

        public static string LightToolBarControlsSelectedBrush => "LightToolBarControlsSelectedBrush";

        public static string DialogBottomBarBrush => "DialogBottomBarBrush";

        public static string PathBrush => "PathBrush";

        public static string DetailsBackgroundBrush => "DetailsBackgroundBrush";

        public static string StorageSetupForegroundBrush => "StorageSetupForegroundBrush";

        public static string PopupBorderBrush => "PopupBorderBrush";

        /// <summary>
        /// The three NetworkShareWizard keys cover selection, hover and the foreground used on
        /// selection.
        /// </summary>
        public static string NetworkShareWizardSelectionBrush => "NetworkShareWizardSelectionBrush";

        public static string NetworkShareWizardHoverBrush => "NetworkShareWizardHoverBrush";

        public static string NetworkShareWizardSelectionForegroundBrush => "NetworkShareWizardSelectionForegroundBrush";

        public static string ZoomBackgroundBrush => "ZoomBackgroundBrush";

        public static string InformationBrush => "InformationBrush";

        public static string SeparatorBrush => "SeparatorBrush";

        /// <summary>
        /// Slider keys cover background, foreground and the thumb on mouse-over.
        /// </summary>
        public static string SliderBackgroundBrush => "SliderBackgroundBrush";

        public static string SliderForegroundBrush => "SliderForegroundBrush";

        public static string SliderThumbMouseOverBrush => "SliderThumbMouseOverBrush";

        public static string DialogToolBarBrush => "DialogToolBarBrush";

        public static string DialogToolBarBorderBrush => "DialogToolBarBorderBrush";

        public static string TextForegroundBrush => "TextForegroundBrush";

        public static string FlyOutSelectionBrush => "FlyOutSelectionBrush";

        public static string FlyOutHoverBrush => "FlyOutHoverBrush";

        /// <summary>
        /// ConfigurationMenu has six keys: background, border, selected and hover, plus separate
        /// foregrounds for normal and selected items.
        /// </summary>
        public static string ConfigurationMenuBackgroundBrush => "ConfigurationMenuBackgroundBrush";

        public static string ConfigurationMenuBorderBrush => "ConfigurationMenuBorderBrush";

        public static string ConfigurationMenuSelectedBrush => "ConfigurationMenuSelectedBrush";

        public static string ConfigurationMenuHoverBrush => "ConfigurationMenuHoverBrush";

        public static string ConfigurationMenuForegroundBrush => "ConfigurationMenuForegroundBrush";

        public static string ConfigurationMenuSelectedForegroundBrush => "ConfigurationMenuSelectedForegroundBrush";

        /// <summary>
        /// DetailsPane keys cover the pane, its line, info text and disabled text.
        /// </summary>
        public static string DetailsPaneBrush => "DetailsPaneBrush";

        public static string DetailsPaneLineBrush => "DetailsPaneLineBrush";

        public static string DetailsPaneInfoTextBrush => "DetailsPaneInfoTextBrush";

        public static string DetailsPaneDisabledTextBrush => "DetailsPaneDisabledTextBrush";

        public static string EditableTextControlForegroundHoverBrush => "EditableTextControlForegroundHoverBrush";

        public static string CameraSettingsToolBarSeparatorBrush => "CameraSettingsToolBarSeparatorBrush";

        public static string EditIconBrush => "EditIconBrush";

        public static string LogInHyperlinkBrush => "LogInHyperlinkBrush";

        public static string AvailableAppsBrush => "AvailableAppsBrush";

        public static string LogInHeaderBrush => "LogInHeaderBrush";

        /// <summary>
        /// Error, Information and Warning backgrounds form a set. Among the text keys below, only
        /// WarningMessageTextBrush names a level; MessageTextBrush and ModestMessageTextBrush do
        /// not.
        /// </summary>
        public static string ErrorBackgroundBrush => "ErrorBackgroundBrush";

        public static string InformationBackgroundBrush => "InformationBackgroundBrush";

        public static string WarningBackgroundBrush => "WarningBackgroundBrush";

        public static string MessageTextBrush => "MessageTextBrush";

        public static string ModestMessageTextBrush => "ModestMessageTextBrush";

        public static string WarningMessageTextBrush => "WarningMessageTextBrush";

        public static string TextBoxInlineInformationBrush => "TextBoxInlineInformationBrush";

        public static string WelcomeBackgroundBrush => "WelcomeBackgroundBrush";

        public static string IconForegroundBrush => "IconForegroundBrush";

        /// <summary>
        /// ClearButtonHoverBrush is a separate string from the general HoverBrush, so the two are
        /// not interchangeable.
        /// </summary>
        public static string ClearButtonHoverBrush => "ClearButtonHoverBrush";
    }
}
