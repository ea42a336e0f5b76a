/*
 * Turns a UserAccessLevel into its localized display text for one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CameraCompanion.Common.UI.Converters;
using CameraCompanion.Sites.Access.User;
using Resources = CameraCompanion.Properties.Resources;

namespace CameraCompanion.Sites.PelleTro.Private
{
    internal class UserAccessLevelToStringConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a value of another type is treated as Unknown and shows the Unknown text.
            var level = value as UserAccessLevel? ?? UserAccessLevel.Unknown;
            switch (level)
            {
                case UserAccessLevel.Viewer:
                    return Resources.UserAccessLevel_Viewer;

                case UserAccessLevel.Operator:
                    return Resources.UserAccessLevel_Operator;

                case UserAccessLevel.Administrator:
                    return Resources.UserAccessLevel_Administrator;

                case UserAccessLevel.Unknown:
                    return Resources.UserAccessLevel_Unknown;

                default:
                    // An enum value outside the four named cases leaves the binding target
                    // unchanged.
                    return Binding.DoNothing;
            }
        }
    }
}
