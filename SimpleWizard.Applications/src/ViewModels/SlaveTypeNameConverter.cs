/*
 * Maps a bound slave type value to a fixed English display name. Any value outside the four known
 * types gives an empty string. ConvertBack returns UnsetValue, so the binding is one-way.
 */
using System;
using System.Windows.Data;
using Lorsalix.App.Common;

namespace SimpleWizard.Applications.ViewModels
{
    public class SlaveTypeNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws if the bound value is null or of another type.
            var type = (SwitchSlaveType)value;

            var name = string.Empty;
            switch (type)
            {
                case SwitchSlaveType.Single:
                    name = "Single";
                    break;

                case SwitchSlaveType.Dual:
                    name = "Dual";
                    break;

                case SwitchSlaveType.Rotary:
                    name = "Rotary";
                    break;
                case SwitchSlaveType.Disabled:
                    name = "Disabled";
                    break;
                default:
                    break;
            }

            return name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
