using System;
using System.Windows;
using System.Windows.Data;
using Lorsalix.App.IO.Common;

namespace SimpleWizard.Applications.Converters
{
		/// <summary>
		/// Visible only for type 183 sensors whose firmware revision is 2.6 or later.
		/// </summary>
		public class TwilightPirModeVisibilityConverter : IValueConverter
		{
				public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				{
						var sensor = value as ICyvetiaDevice;

						if(sensor == null) return Visibility.Collapsed;

						if(sensor.DeviceType != 183)
						{
								return Visibility.Collapsed;
						}

						// The revision holds major in the high byte and minor in the low byte, so
						// 0x0206 (518) gives major 2, minor 6.
						var majorRevision = sensor.FirmwareRevision/256;
						var minorRevision = sensor.FirmwareRevision - majorRevision*256;

						// The minor check applies to major 2 only, so 2.6 and every 3.x show.
						if(majorRevision >= 2)
						{
								if (majorRevision > 2 || minorRevision >= 6)
								{
										return Visibility.Visible;
								}
						}

						return Visibility.Collapsed;

				}

				public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				{
						return DependencyProperty.UnsetValue;
				}
		}
}
