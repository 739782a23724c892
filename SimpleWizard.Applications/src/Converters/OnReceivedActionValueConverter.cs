/*
 * Maps an integer binding value to its display form through
 * SensorConfigurationViewModel.ConvertOnReceivedActionValue; edits flow back unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using SimpleWizard.Applications.ViewModels;

namespace SimpleWizard.Applications.Converters
{
		public class OnReceivedActionValueConverter : IValueConverter
		{
				public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				{
						// The unboxing cast throws when the bound value is null or not a boxed
						// int.
						return SensorConfigurationViewModel.ConvertOnReceivedActionValue((int)value);
				}

				public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				{
						return value;
				}
		}
}
