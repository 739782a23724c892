/*
 * Maps a bound slave type value to the pack path of its icon image in the presentation assembly.
 * Each of the four known slave types has its own image, and any other value gives an empty path.
 * ConvertBack returns UnsetValue, so the binding works one way only.
 */
using System;
using System.Windows.Data;
using Lorsalix.App.Common;

namespace SimpleWizard.Applications.ViewModels
{
    public class SlaveTypeIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws when the bound value is null or not a slave type, so the binding
            // must supply this enum.
            var type = (SwitchSlaveType)value;

            var iconPath = string.Empty;
            switch (type)
            {
                case SwitchSlaveType.Single:
                    iconPath = "/SimpleWizard.Presentations;Component/images/slave_single.png";
                    break;

                case SwitchSlaveType.Dual:
                    iconPath = "/SimpleWizard.Presentations;Component/images/slave_dual.png";
                    break;

                case SwitchSlaveType.Rotary:
                    iconPath = "/SimpleWizard.Presentations;Component/images/slave_rotary.png";
                    break;
                case SwitchSlaveType.Disabled:
                    iconPath = "/SimpleWizard.Presentations;Component/images/slave_disabled.png";
                    break;
                // Values outside the four known cases fall through with the empty path set above.
                default:
                    break;
            }

            return iconPath;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
