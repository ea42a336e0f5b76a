namespace CameraCompanion.Themes
{
    /// <summary>
    /// Resource keys of the shared styles, for lookups from code; each value must match an x:Key in
    /// the theme dictionaries.
    /// </summary>
    public static class Styles
    {
        /// <summary>
        /// Default TextBlock Style
        /// </summary>
        public static string DefaultTextBlockStyleKey
        {
            get { return "DefaultTextBlockStyle"; }
        }

        /// <summary>
		/// TextBlock Title Style
		/// </summary>
		public static string TitleTextBlockStyleKey
        {
            get { return "TitleTextBlockStyle"; }
        }

        /// <summary>
        /// TextBlock Description Style
        /// </summary>
        public static string DescriptionTextBlockStyleKey
        {
            get { return "DescriptionTextBlockStyle"; }
        }

        /// <summary>
        /// TextBlock Header Style
        /// </summary>
        public static string HeaderTextBlockStyleKey
        {
            get { return "HeaderTextBlockStyle"; }
        }

        /// <summary>
        /// Expander Button Style
        /// </summary>
        public static string ExpanderButtonStyleKey
        {
            // Unlike most keys here, this value keeps the "Key" suffix.
            get { return "ExpanderButtonStyleKey"; }
        }

		/// <summary>
		/// Slider Style
		/// </summary>
		public static string ToolBarSliderStyleKey => "ToolBarSliderStyleKey";
        /// <summary>
        /// Button Style
        /// </summary>
        public static string CameraSettingsToolBarButtonStyleKey => "CameraSettingsToolBarButtonStyle";
        /// <summary>
        /// Icon Style
        /// </summary>
        public static string CameraSettingsToolBarIconStyleKey => "CameraSettingsToolBarIconStyle";
        /// <summary>
        /// RemoveIconStyle Style
        /// </summary>
        public static string ToolBarRemoveIconStyleKey => "ToolBarRemoveIconStyle";
        /// <summary>
        /// LogInButtonStyle Style
        /// </summary>
        public static string LogInButtonStyleKey => "LogInButtonStyle";
        /// <summary>
        /// ImageOrientationListBoxStyle Style
        /// </summary>
        public static string ImageOrientationListBoxStyleKey => "ImageOrientationListBoxStyle";
        /// <summary>
        /// SettingsSlider Style
        /// </summary>
        public static string SettingsSliderStyleKey => "SettingsSliderStyle";
	    /// <summary>
	    /// TextBlock IsEnabled Style
	    /// </summary>
	    public static string IsEnabledTextBlockStyleKey => "IsEnabledStyle";
	}
}
