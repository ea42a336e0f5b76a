/*
 * Code-behind for a settings user control. It loads its XAML and adds one dependency property,
 * HighProfileWidth, so the width can be set or bound from outside.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CameraCompanion.Common.UI.Converters;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    /// <summary>
    /// Interaction logic for ProfileSettingsControl.xaml
    /// </summary>
    internal partial class ProfileSettingsControl : UserControl
    {
        public ProfileSettingsControl()
        {
            InitializeComponent();
        }

        public Double HighProfileWidth
        {
            get { return (Double)GetValue(HighProfileWidthProperty); }
            set { SetValue(HighProfileWidthProperty, value); }
        }


        /// <summary>
        /// It is registered without metadata, so its default is 0.0 and a change runs no callback.
        /// </summary>
        public static readonly DependencyProperty HighProfileWidthProperty =
            DependencyProperty.Register("HighProfileWidth", typeof(Double), typeof(ProfileSettingsControl));
    }
}
